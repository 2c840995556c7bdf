// Stand-in for Unity's screen types (core module): Resolution, DisplayInfo, FullScreenMode, ScreenOrientation, SleepTimeout.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        /// <summary>
        /// The stub stores a whole number of hertz, so a fractional rate cannot be represented,
        /// while Unity keeps the exact ratio and derives refreshRate from it.
        /// </summary>
        public RefreshRate refreshRateRatio => new RefreshRate { numerator = (uint)refreshRate, denominator = 1 };

        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public struct RefreshRate
    {
        public uint numerator;
        public uint denominator;
        public double value => denominator == 0 ? 0 : (double)numerator / denominator;
    }

    public struct DisplayInfo
    {
        public int width;
        public int height;
        public RefreshRate refreshRate;
        public Rect workArea;
        public string name;
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        MaximizedWindow = 2,
        Windowed = 3
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
        Landscape = 3
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
