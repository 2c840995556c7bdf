// Stand-in for Unity's UnityEngine.UIElements.FocusInEvent (UI Toolkit): sent before an element gains focus (bubbles).
namespace UnityEngine.UIElements
{
    public class FocusInEvent : FocusEventBase<FocusInEvent>
    {
    }
}
