/*
 * Gives a map-locatable object a ghost that is enabled, dragged between start and end calls, and
 * reset.
 */
using _Absorber.Core.Maps.Locatable;

namespace _Absorber.Core.Devices.Ghost
{
    public interface IDeviceGhost : IMapLocatable
    {
        void EnableGhost();
        void StartGhostDrag();
        void EndGhostDrag();
        void ResetGhost();
    }
}
