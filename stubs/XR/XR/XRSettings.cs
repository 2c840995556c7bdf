// Stand-in for Unity's UnityEngine.XR.XRSettings: global XR state; no XR device is loaded here.
namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled { get; set; }

        public static string loadedDeviceName => string.Empty;

        public static bool isDeviceActive => false;
    }
}
