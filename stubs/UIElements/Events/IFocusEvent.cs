// Stand-in for Unity's UnityEngine.UIElements.IFocusEvent (UI Toolkit): focus event data.
namespace UnityEngine.UIElements
{
    public interface IFocusEvent
    {
        Focusable relatedTarget { get; }
        FocusChangeDirection direction { get; }
    }
}
