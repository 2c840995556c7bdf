// Stand-in for Unity's UnityEngine.Gizmos (core module): editor drawing; nothing is drawn in a player.
namespace UnityEngine
{
    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static Texture exposure { get; set; }
        public static float probeSize => 0.5f;

        /// <summary>
        /// Every draw call is empty, so nothing appears even in the editor's Scene view, where
        /// Unity draws gizmos.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawLineList(System.ReadOnlySpan<Vector3> points) { }
        public static void DrawLineStrip(System.ReadOnlySpan<Vector3> points, bool looped) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawMesh(Mesh mesh) { }
        public static void DrawMesh(Mesh mesh, Vector3 position) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale) { }
        public static void DrawMesh(Mesh mesh, int submeshIndex, Vector3 position, Quaternion rotation, Vector3 scale) { }
        public static void DrawWireMesh(Mesh mesh) { }
        public static void DrawWireMesh(Mesh mesh, Vector3 position) { }
        public static void DrawWireMesh(Mesh mesh, Vector3 position, Quaternion rotation) { }
        public static void DrawWireMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale) { }
        public static void DrawRay(Ray r) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling, Color tint) { }
        public static void DrawGUITexture(Rect screenRect, Texture texture) { }
        public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect) { }
    }
}
