// Stand-in for Unity's UnityEngine.Handheld (core module): no handheld device here; calls do nothing.
namespace UnityEngine
{
    public sealed class Handheld
    {
        public static bool use32BitDisplayBuffer { get; set; } = true;

        public static void Vibrate() { }
        public static bool PlayFullScreenMovie(string path) => false;
        public static void SetActivityIndicatorStyle(int style) { }
        public static int GetActivityIndicatorStyle() => 0;
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
        public static void ClearShaderCache() { }
    }
}
