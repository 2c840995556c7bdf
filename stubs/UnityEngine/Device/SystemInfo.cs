// Stand-in for Unity's UnityEngine.Device.SystemInfo (core module): the device-simulator-aware façade; in a player it forwards to UnityEngine.SystemInfo.
namespace UnityEngine.Device
{
    public static class SystemInfo
    {
        public static string deviceModel => UnityEngine.SystemInfo.deviceModel;
        public static string deviceName => UnityEngine.SystemInfo.deviceName;
        public static DeviceType deviceType => UnityEngine.SystemInfo.deviceType;
        public static string deviceUniqueIdentifier => UnityEngine.SystemInfo.deviceUniqueIdentifier;
        public static string operatingSystem => UnityEngine.SystemInfo.operatingSystem;
        public static OperatingSystemFamily operatingSystemFamily => UnityEngine.SystemInfo.operatingSystemFamily;
        public static int processorCount => UnityEngine.SystemInfo.processorCount;
        public static int systemMemorySize => UnityEngine.SystemInfo.systemMemorySize;
    }
}
