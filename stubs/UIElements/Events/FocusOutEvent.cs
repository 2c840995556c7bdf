// Stand-in for Unity's UnityEngine.UIElements.FocusOutEvent (UI Toolkit): sent before an element loses focus (bubbles).
namespace UnityEngine.UIElements
{
    public class FocusOutEvent : FocusEventBase<FocusOutEvent>
    {
    }
}
