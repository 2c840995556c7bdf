/*
 * Shows a compass whose heading follows position messages from the headset under the main camera.
 * Awake binds the parent position and rotation followers to the main camera and hides the compass.
 * OnEnable then shows it and subscribes asynchronously, while OnDisable unsubscribes and hides it.
 * A local position message reshows a hidden compass, marks GPS as present and copies the heading
 * into Direction and the wrapper angle. A local GPS-lost message hides it, and both handlers
 * ignore network events.
 */
using Absorber.Protocol;
using _Absorber.Core.Events.Absorber;
using _Absorber.Infrastructure.AbsorberApp.HeadSets.DataProvider.Abstract;
using _Absorber.Infrastructure.Devices.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using Cysharp.Threading.Tasks;
using UnityEngine;
using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.App.Components.UI.HUD
{
	public class CompassController : MonoBehaviour
	{
		public bool IsVisible { get; private set; }

		public float Direction
		{
			get => direction;
			set => direction = value;
		}

		[SerializeField]
		private float direction;

		private BlCompassWrapper compassWrapper;

		private AbsorberHeadset _headset;

		private void Awake()
		{
			GetComponentInParent<MatchPosition>().SetTarget(Camera.main.transform,Vector3.zero);
			GetComponentInParent<MatchRotation>().SetTarget(Camera.main.transform, _Absorber.Core.Jobs.Utility.ZeroedAxis.None);
			
			compassWrapper = GetComponentInChildren<BlCompassWrapper>(true);
			OnHideOrShowCompass(false);
		}
		public void OnHideOrShowCompass(bool isVisible)
        {
			IsVisible = isVisible;
			compassWrapper.gameObject.SetActive(isVisible);
        }

		private void GetPositionFromUsb(AbsorberEventData e)
		{ 
			if (e.IsNetworkEvent) return;
			if (!IsVisible)	OnHideOrShowCompass(true);
			if (!compassWrapper.HasGPSSignal) compassWrapper.HasGPSSignal = true;
			
			var position = (Position)e.Data;
			compassWrapper.Angle = Direction = position.Heading;
		}

		#region LifeCyrcle

		public void OnEnable()
		{
			OnHideOrShowCompass(true);
			SetupEvents(this.GetCancellationTokenOnDestroy()).Forget();
		}

		private void OnGPSSignalLost(AbsorberEventData e)
		{
			if (e.IsNetworkEvent) return;
			OnHideOrShowCompass(false);
		}

		async UniTaskVoid SetupEvents(System.Threading.CancellationToken cancelToken)
		{
			// With no headset under the main camera nothing is subscribed, and the compass stays
			// shown without heading updates.
			_headset = Camera.main.GetComponentInChildren<AbsorberHeadset>();
			if (_headset == null)
			{
				return;
			}
			
			// Checked every Update until the headset's event hub exists; the wait ends early if
			// this object is destroyed.
			await UniTask.WaitUntil(() => _headset.HeadsetEvents != null, PlayerLoopTiming.Update,
				cancelToken);
			
			_headset.HeadsetEvents.SubscribeToEvent(EventType.PositionMessage, GetPositionFromUsb);
			_headset.HeadsetEvents.SubscribeToEvent(EventType.GPSLost, OnGPSSignalLost);
		}

		public void OnDisable()
		{
			_headset?.HeadsetEvents?.UnsubscribeToEvent(EventType.PositionMessage, GetPositionFromUsb);
			_headset?.HeadsetEvents?.UnsubscribeToEvent(EventType.GPSLost, OnGPSSignalLost);
			
			OnHideOrShowCompass(false);
		}

		#endregion
	}
}
