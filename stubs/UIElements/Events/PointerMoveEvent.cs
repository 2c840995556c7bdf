// Stand-in for Unity's UnityEngine.UIElements.PointerMoveEvent (UI Toolkit): a pointer moved over an element.
namespace UnityEngine.UIElements
{
    public class PointerMoveEvent : PointerEventBase<PointerMoveEvent>
    {
    }
}
