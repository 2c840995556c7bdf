// Stand-in for Unity's UnityEngine.UIElements.TouchScrollBehavior (UI Toolkit): how touch scrolling stops at the edges.
namespace UnityEngine.UIElements
{
    public enum TouchScrollBehavior
    {
        Unrestricted = 0,
        Elastic = 1,
        Clamped = 2
    }
}
