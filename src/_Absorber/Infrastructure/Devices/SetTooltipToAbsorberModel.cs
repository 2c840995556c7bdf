/*
 * Points an object's tooltip at either the top or the bottom anchor of its parent device,
 * depending on whether the object is inside the map. On enable it finds the parent
 * UniversalMapLocatable, registers an InsideMapCheckJob element with the update scheduler, and
 * starts a one-frame-delayed initial check. RetargetTooltip then aims the required MatchPosition
 * at the device's chaser container, offset by the chosen anchor.
 */
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.AbsorberApp.Model;
using _Absorber.Infrastructure.Jobs.UpdateJobs;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using Cysharp.Threading.Tasks;
using JobIt.Runtime.Impl.JobScheduler;
using System.Threading;
using UnityEngine;

namespace _Absorber.Infrastructure.Devices
{
	[RequireComponent(typeof(MatchPosition))]
	public class SetTooltipToAbsorberModel : MonoBehaviour, ITooltipRetargeter
	{
		[SerializeField] private Transform anchorTop;
		[SerializeField] private Transform anchorBottom;
		
		public bool IsInsideMap { get; private set; }
		
		private AbsorberModel _model;
		private MatchPosition _matchPosition;
		private UniversalMapLocatable _device;
		
		private void OnEnable()
		{
			_device = GetComponentInParent<IMapLocatable>() as UniversalMapLocatable;
			// If the parent locatable is missing or is not a UniversalMapLocatable, nothing is set
			// up or registered, but OnDisable still calls Withdraw.
			if (_device == null) return;
			
			_model = _device.RenderContainer.GetComponentInChildren<AbsorberModel>();
			_matchPosition = GetComponent<MatchPosition>();
			// Uses destroyCancellationToken so that the pending frame wait is cancelled if this
			// object is destroyed first.
			OnInitSync(destroyCancellationToken).Forget();
			
			var job = new InsideMapCheckJobElement
			{
				backing = transform,
				isInMapBounds = IsInsideMap,
				parent = _device.RenderContainer.transform
			};
			// Registered under this component as the key, which is the same key OnDisable
			// withdraws with.
			UpdateJobScheduler.Register<InsideMapCheckJob, InsideMapCheckJobElement>(this, job);
		}
		
		private void OnDisable() => UpdateJobScheduler.Withdraw<InsideMapCheckJob, InsideMapCheckJobElement>(this);

		private async UniTaskVoid OnInitSync(CancellationToken token = default)
		{
			await UniTask.NextFrame(token); //Wait a frame for the gameobjects to init their transforms
			if (token.IsCancellationRequested) return;

			// Being inside the map here means the current world position is not above ground
			// according to CamHeightData.
			var isInsideMap = !CamHeightData.Instance.IsAboveGround(transform.position);
			RetargetTooltip(isInsideMap);
		}

		/// <summary>
		/// Retargets the position of the tooltip to match the top or bottom level of the new container 
		/// </summary>
		public void RetargetTooltip(bool insideMap)
		{
			if (insideMap) _matchPosition.SetTarget(_device.ChaserContainer.transform, anchorTop.localPosition);
			else _matchPosition.SetTarget(_device.ChaserContainer.transform, anchorBottom.localPosition);
		}
	}
}
