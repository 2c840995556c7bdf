/*
 * Serializable pairing of a remote device type with a mask of device models; SupportedDevices
 * tests a given model against that mask with EnumUtil.IsFlagSet.
 */
using CalriNia.Isar.Native;
using UtilityBox;

namespace CalriNia.VeldeLin.Definitions.UserInterface
{
    [System.Serializable]
    public class StreamType 
    {
        public IsarDeviceType StreamExtendedReality;
        public PlatformProvider.DeviceModel SupportedDeviceModel;
        public bool SupportedDevices(PlatformProvider.DeviceModel deviceModel) => EnumUtil.IsFlagSet(SupportedDeviceModel, deviceModel);
    }

}
