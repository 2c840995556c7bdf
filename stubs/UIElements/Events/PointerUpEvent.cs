// Stand-in for Unity's UnityEngine.UIElements.PointerUpEvent (UI Toolkit): a pointer button was released over an element.
namespace UnityEngine.UIElements
{
    public class PointerUpEvent : PointerEventBase<PointerUpEvent>
    {
    }
}
