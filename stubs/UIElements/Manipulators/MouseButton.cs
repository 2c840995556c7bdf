// Stand-in for Unity's UnityEngine.UIElements.MouseButton (UI Toolkit): mouse buttons.
namespace UnityEngine.UIElements
{
    public enum MouseButton
    {
        LeftMouse = 0,
        RightMouse = 1,
        MiddleMouse = 2
    }
}
