// Stand-in for the Isar remote-rendering SDK's CalriNia.Isar.Native.IsarDeviceType (streaming SDK): the kinds of client device a stream can serve; the HoloLens 2 entry is also known by its native name.
namespace CalriNia.Isar.Native
{
    public enum IsarDeviceType
    {
        None = 0,
        Local,
        Remote,
        MixedReality,
        AR,
        OpenXR,
        HoloLens2,
        IsarDeviceType_MixedReality_HoloLens2 = HoloLens2,
        IsarDeviceType_Tablet_Android,
        IsarDeviceType_Tablet_IOS,
        HOLOINKER,
        VARJO,
        Quest,
        iOS,
        Android,
        SpectatorServer
    }
}
