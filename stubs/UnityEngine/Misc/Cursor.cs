// Stand-in for Unity's UnityEngine.Cursor (core module): cursor state as data.
namespace UnityEngine
{
    public class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }

        internal static Texture2D s_Texture;

        /// <summary>
        /// Only keeps the texture and ignores hotspot and cursorMode, unlike Unity.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => s_Texture = texture;
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public enum CursorMode { Auto = 0, ForceSoftware = 1 }
}
