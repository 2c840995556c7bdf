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
        AndroidHandheld = 1 << 6,
        QuestPro = 1 << 7,
        MetaQuest3 = 1 << 8,
        MagicLeap = 1 << 9,
        ML2 = 1 << 10,
        ViveXrDevice = 1 << 11,
        ARCore = 1 << 12,
        ARKit = 1 << 13,
        ARFoundation = 1 << 14,
        ARPlaneHit = 1 << 15,
        UnsupportedARDevice = 1 << 16,
        MRDevKit = 1 << 17,
        Test = 1 << 18,
        ViewbeamMrc = 1 << 19,
        LenovoThinkReality_A3 = 1 << 20,
        HoloLens2_L = 1 << 21,
        HL2B = 1 << 22,
        HL2_MATTE = 1 << 23,
        HL2_SNOWDUNE = 1 << 24,
        /// <summary>Both device families the menus tell apart: the head-set (HoloLens 2) and the desktop PC (035 drop-down items' default).</summary>
        Both = HoloLens_2 | WindowsPC
    }
}
