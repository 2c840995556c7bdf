/*
 * While enabled, keeps this transform following the surface through a job wrapper; enabling
 * disposes any earlier wrapper before creating one, and disabling disposes it and clears the
 * reference.
 */
using _Absorber.Core.Jobs.Structs;
using _Absorber.Infrastructure.Jobs.Utils.JobWrappers;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Utility
{
    public class SyncToSurface : MonoBehaviour
    {
        private SurfaceFollowJobWrapper _surfaceJob;

        private void OnEnable()
        {
            _surfaceJob?.Dispose();
            _surfaceJob = new SurfaceFollowJobWrapper(this, new SurfaceFollowJobElement() { target = transform });
        }

        private void OnDisable() {
            _surfaceJob?.Dispose();
            _surfaceJob = null;
        }
    }
}
