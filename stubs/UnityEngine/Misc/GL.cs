// Stand-in for Unity's UnityEngine.GL (core module): immediate-mode drawing; nothing is drawn.
namespace UnityEngine
{
    public sealed class GL
    {
        public const int TRIANGLES = 4;
        public const int TRIANGLE_STRIP = 5;
        public const int QUADS = 7;
        public const int LINES = 1;
        public const int LINE_STRIP = 2;

        public static bool wireframe { get; set; }
        public static bool sRGBWrite { get; set; }
        public static bool invertCulling { get; set; }
        public static Matrix4x4 modelview { get; set; } = Matrix4x4.identity;

        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth) { }
        public static void ClearWithSkybox(bool clearDepth, Camera camera) { }
        /// <summary>
        /// The matrix calls are empty, so modelview changes only when it is set directly.
        /// </summary>
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void LoadIdentity() { }
        public static void LoadPixelMatrix() { }
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
        public static void LoadProjectionMatrix(Matrix4x4 mat) { }
        public static void MultMatrix(Matrix4x4 m) { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex3(float x, float y, float z) { }
        public static void Vertex(Vector3 v) { }
        public static void Color(Color c) { }
        public static void TexCoord2(float x, float y) { }
        public static void TexCoord(Vector3 v) { }
        public static void Viewport(Rect pixelRect) { }
        public static void Flush() { }
        public static void IssuePluginEvent(System.IntPtr callback, int eventID) { }
        /// <summary>
        /// Returns the matrix unchanged, whereas Unity adjusts it for the graphics API's depth
        /// range and render-texture flip.
        /// </summary>
        public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture) => proj;
    }
}
