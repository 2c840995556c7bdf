/*
 * A device that also tracks where its message handlers live, plus a way to give each device a
 * stable colour from a palette.
 */
using System.Collections.Generic;
using _Absorber.Core.Devices.Unity;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity;
using _Absorber.Infrastructure.Utility.ColorMaps;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal
{
    public class UniversalDevice : UnityDevice
    {
        public GameObject MessageHandlerContainer { get; set; }
        public List<GameObject> MessageContainers = new();
    }

    public static class UniversalDeviceExtentsions
    {
        public static Color GetColorFromPalette(this UniversalDevice device, ColorMap colorMap)
        {
            // The hash remainder can be negative, so Abs keeps the index in range: a hash of -7
            // with 5 colours gives -7 % 5 = -2, which becomes index 2. An empty palette throws
            // DivideByZeroException.
            var deviceColorIndex = System.Math.Abs(device.DeviceId.GetHashCode() % colorMap.Map.Count);
            var color = colorMap.Map[deviceColorIndex];
            return color;
        }
    }
}
