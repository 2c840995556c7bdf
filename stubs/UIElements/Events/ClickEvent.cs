// Stand-in for Unity's UnityEngine.UIElements.ClickEvent (UI Toolkit): a pointer was pressed and released on the same element.
namespace UnityEngine.UIElements
{
    public class ClickEvent : PointerEventBase<ClickEvent>
    {
    }
}
