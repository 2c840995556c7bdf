// Stand-in for Unity's UnityEngine.UIElements.BlurEvent (UI Toolkit): sent after an element lost focus (does not bubble).
namespace UnityEngine.UIElements
{
    public class BlurEvent : FocusEventBase<BlurEvent>
    {
        public BlurEvent() { bubbles = false; }
    }
}
