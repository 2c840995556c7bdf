using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Pip
{
    /// <summary>
    /// A small stand-in shape for a device (a pip) that is shown in place of the device itself.
    /// </summary>
    public interface IRepresentationPip
    {
        UniversalDevice OwnerMapLocatable { get; }

        /// <summary>
        /// True while the pip is shown and the device is hidden.
        /// </summary>
        bool IsPipActive { get; set; }
    }
}
