// Stand-in for Unity's UnityEngine.Device.Screen (core module): the device-simulator-aware façade; in a player it forwards to UnityEngine.Screen.
namespace UnityEngine.Device
{
    public static class Screen
    {
        public static int width => UnityEngine.Screen.width;
        public static int height => UnityEngine.Screen.height;
        public static float dpi => UnityEngine.Screen.dpi;
        public static Rect safeArea => UnityEngine.Screen.safeArea;
        public static bool fullScreen { get => UnityEngine.Screen.fullScreen; set => UnityEngine.Screen.fullScreen = value; }
        public static ScreenOrientation orientation { get => UnityEngine.Screen.orientation; set => UnityEngine.Screen.orientation = value; }
        public static Resolution currentResolution => UnityEngine.Screen.currentResolution;
    }
}
