// Stand-in for Unity's UnityEngine.UIElements.PointerDownEvent (UI Toolkit): a pointer button was pressed over an element.
namespace UnityEngine.UIElements
{
    public class PointerDownEvent : PointerEventBase<PointerDownEvent>
    {
    }
}
