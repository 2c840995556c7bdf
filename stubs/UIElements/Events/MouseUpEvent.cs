// Stand-in for Unity's UnityEngine.UIElements.MouseUpEvent (UI Toolkit): a mouse button was released over an element.
namespace UnityEngine.UIElements
{
    public class MouseUpEvent : MouseEventBase<MouseUpEvent>
    {
    }
}
