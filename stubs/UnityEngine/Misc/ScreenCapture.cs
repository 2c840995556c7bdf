// Stand-in for Unity's UnityEngine.ScreenCapture (screen capture module): the player renders no frames, so there is nothing to capture; the call is logged and writes no file.
namespace UnityEngine
{
    public static class ScreenCapture
    {
        public enum StereoScreenCaptureMode { LeftEye = 1, RightEye = 2, BothEyes = 3, MotionVectors = 4 }

        public static void CaptureScreenshot(string filename) => CaptureScreenshot(filename, 1);

        public static void CaptureScreenshot(string filename, int superSize)
            => Debug.LogWarning($"ScreenCapture: no rendered frame to capture ('{filename}' not written).");

        public static void CaptureScreenshot(string filename, StereoScreenCaptureMode stereoCaptureMode) => CaptureScreenshot(filename, 1);

        public static Texture2D CaptureScreenshotAsTexture() => CaptureScreenshotAsTexture(1);

        public static Texture2D CaptureScreenshotAsTexture(int superSize)
        {
            Debug.LogWarning("ScreenCapture: no rendered frame to capture.");
            return null;
        }

        public static void CaptureScreenshotIntoRenderTexture(RenderTexture renderTexture) { }
    }
}
