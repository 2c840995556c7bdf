using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using UnityEngine;

namespace _Absorber.App.ColorPicking
{
    /// <summary>
    /// A device visual that takes the device's colour and can be set back to its own.
    /// </summary>
    public interface IColoredDeviceComponent
    {
        Color ApplyColor(UniversalDevice deviceID);
        void ResetColor();
    }
}
