// Stand-in for Unity's UnityEngine.UIElements.Position (UI Toolkit): how an element is placed.
namespace UnityEngine.UIElements
{
    public enum Position
    {
        Relative = 0,
        Absolute = 1
    }
}
