// Stand-in for Unity's UnityEngine.Screen (core module): screen size and settings that the host and tests set; no window.
namespace UnityEngine
{
    public sealed class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get; set; } = 96f;
        public static bool fullScreen { get; set; }
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static float brightness { get; set; } = 1f;
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static Rect[] cutouts => new Rect[0];
        /// <summary>
        /// The refresh rate is always reported as 60, whatever the host has set, unlike Unity,
        /// which reports the display's real rate.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };
        public static DisplayInfo mainWindowDisplayInfo => new DisplayInfo { width = width, height = height, name = "Display" };
        public static Vector2Int mainWindowPosition { get; set; }

        /// <summary>
        /// Only fullScreen is set and fullScreenMode keeps its old value, while in Unity the two
        /// properties move together.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate) => SetResolution(width, height, fullscreenMode);

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) => SetResolution(width, height, fullscreen);
    }
}
