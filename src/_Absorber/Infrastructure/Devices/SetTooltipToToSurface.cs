/*
 * Switches a tooltip between following the surface and resting at its local origin. Enabling
 * registers an InsideMapCheckJob element that uses this transform as both the backing and the
 * parent, and disabling withdraws it. RetargetTooltip turns the SyncToSurface component on when
 * inside the map.
 */
using _Absorber.Core.Jobs.Structs;
using _Absorber.Infrastructure.Jobs.UpdateJobs;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Utility;
using JobIt.Runtime.Impl.JobScheduler;
using Sirenix.OdinInspector;
using UnityEngine;

namespace _Absorber.Infrastructure.Devices
{
	public class SetTooltipToToSurface : SerializedMonoBehaviour, ITooltipRetargeter
	{
		[SerializeField] private SyncToSurface surfaceSyncer;
		
		public bool IsInsideMap { get; private set; }
		

		private void OnEnable()
		{
			var job = new InsideMapCheckJobElement
			{
				backing = transform,
				isInMapBounds = IsInsideMap,
				parent = transform
			};
			UpdateJobScheduler.Register<InsideMapCheckJob, InsideMapCheckJobElement>(this, job);
		}

		private void OnDisable() => UpdateJobScheduler.Withdraw<InsideMapCheckJob, InsideMapCheckJobElement>(this);

		public void RetargetTooltip(bool insideMap)
		{
			if (insideMap)
			{
				surfaceSyncer.enabled = true;
			}
			else
			{
				surfaceSyncer.enabled = false;
				// The position is reset to zero so the tooltip returns to its parent's origin
				// instead of staying wherever the syncer last placed it.
				surfaceSyncer.transform.localPosition = Vector3.zero;
			}
		}
	}
}
