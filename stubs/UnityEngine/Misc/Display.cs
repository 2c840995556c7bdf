// Stand-in for Unity's UnityEngine.Display (core module): one display the size of Screen.
namespace UnityEngine
{
    public class Display
    {
        public static Display[] displays { get; } = { new Display() };
        public static Display main => displays[0];
        public static Display activeEditorGameViewTarget => main;

        public static event DisplaysUpdatedDelegate onDisplaysUpdated;

        public delegate void DisplaysUpdatedDelegate();

        public int renderingWidth => Screen.width;
        public int renderingHeight => Screen.height;
        public int systemWidth => Screen.width;
        public int systemHeight => Screen.height;
        public bool active { get; private set; } = true;
        public bool requiresBlitToBackbuffer => false;
        public bool requiresSrgbBlitToBackbuffer => false;
        public RenderBuffer colorBuffer => default;
        public RenderBuffer depthBuffer => default;

        public void Activate() => active = true;
        /// <summary>
        /// Width, height and refresh rate are ignored; only the active flag is set.
        /// </summary>
        public void Activate(int width, int height, int refreshRate) { active = true; }
        public void SetParams(int width, int height, int x, int y) { }
        /// <summary>
        /// Does nothing, so renderingWidth keeps following Screen.
        /// </summary>
        public void SetRenderingResolution(int w, int h) { }

        public static Vector3 RelativeMouseAt(Vector3 inputMouseCoordinates) => inputMouseCoordinates;

        internal static void RaiseUpdated() => onDisplaysUpdated?.Invoke();
    }
}
