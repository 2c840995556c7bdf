/*
 * Map-locatable object that also carries a settable device id string.
 */
using _Absorber.Core.Maps.Locatable;

namespace _Absorber.Core.Devices.Unity
{
    public interface IUnityDevice : IMapLocatable
    {
        string DeviceId { get; set; }
    }
}
