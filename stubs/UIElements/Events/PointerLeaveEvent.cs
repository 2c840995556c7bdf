// Stand-in for Unity's UnityEngine.UIElements.PointerLeaveEvent (UI Toolkit): a pointer left an element (does not bubble).
namespace UnityEngine.UIElements
{
    public class PointerLeaveEvent : PointerEventBase<PointerLeaveEvent>
    {
        public PointerLeaveEvent() { bubbles = false; }
    }
}
