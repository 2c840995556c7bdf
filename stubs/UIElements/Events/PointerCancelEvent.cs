// Stand-in for Unity's UnityEngine.UIElements.PointerCancelEvent (UI Toolkit): a pointer interaction was cancelled.
namespace UnityEngine.UIElements
{
    public class PointerCancelEvent : PointerEventBase<PointerCancelEvent>
    {
    }
}
