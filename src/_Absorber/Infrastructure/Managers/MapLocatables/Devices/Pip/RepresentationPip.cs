/*
 * Base for a pip that stands in for a device on the map. Setting IsPipActive shows the pip's state
 * inversely on the owner: an active pip hides the owner and an inactive one shows it.
 */
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Pip
{
    public abstract class RepresentationPip: MonoBehaviour, IRepresentationPip
    {
        protected UniversalDevice _ownerMapLocatable;
        public UniversalDevice OwnerMapLocatable => _ownerMapLocatable;

        private bool _isPipActive;
        public bool IsPipActive { get => _isPipActive; set => SetPipActive(value); }
        protected abstract void SetOwnerVisibility(bool active);

        private void SetPipActive(bool active)
        {
            // Owner visibility is applied before the flag is stored, so an override reading
            // IsPipActive still sees the old value.
            SetOwnerVisibility(!active);
            _isPipActive = active;
        }
    }
}
