// Stand-in for Unity's UnityEngine.UIElements.PointerType (UI Toolkit): names of pointer kinds.
namespace UnityEngine.UIElements
{
    public static class PointerType
    {
        public static readonly string mouse = "mouse";
        public static readonly string touch = "touch";
        public static readonly string pen = "pen";
        public static readonly string unknown = "";
    }
}
