// Stand-in for Unity's UnityEngine.UIElements.PointerCaptureOutEvent (UI Toolkit): sent to an element that loses the capture of a pointer.
namespace UnityEngine.UIElements
{
    public class PointerCaptureOutEvent : EventBase<PointerCaptureOutEvent>
    {
        public int pointerId { get; set; }
    }
}
