// Stand-in for Unity's UnityEngine.UIElements.MouseDownEvent (UI Toolkit): a mouse button was pressed over an element.
namespace UnityEngine.UIElements
{
    public class MouseDownEvent : MouseEventBase<MouseDownEvent>
    {
    }
}
