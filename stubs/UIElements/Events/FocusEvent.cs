// Stand-in for Unity's UnityEngine.UIElements.FocusEvent (UI Toolkit): sent after an element gained focus (does not bubble).
namespace UnityEngine.UIElements
{
    public class FocusEvent : FocusEventBase<FocusEvent>
    {
        public FocusEvent() { bubbles = false; }
    }
}
