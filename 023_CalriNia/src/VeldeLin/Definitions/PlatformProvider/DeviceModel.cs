using System;

namespace CalriNia.VeldeLin.Definitions.PlatformProvider
{
    /// <summary>
    /// The model of the device the app runs on. Flags, so that one value can stand for several
    /// supported models (matched with IsFlagSet).
    /// </summary>
    [Flags]
    public enum DeviceModel
    {
        Unknown = 0,
        UnityEditor = 1 << 0,
        HoloLens1 = 1 << 1,
        HoloLens_2 = 1 << 2,
        WMRHeadset = 1 << 3,
        OculusQuest = 1 << 4,
        WindowsPC = 1 << 5,
        AndroidHandheld = 1 << 6
    }
}
