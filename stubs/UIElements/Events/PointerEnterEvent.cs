// Stand-in for Unity's UnityEngine.UIElements.PointerEnterEvent (UI Toolkit): a pointer entered an element (does not bubble).
namespace UnityEngine.UIElements
{
    public class PointerEnterEvent : PointerEventBase<PointerEnterEvent>
    {
        public PointerEnterEvent() { bubbles = false; }
    }
}
