// Stand-in for Unity's UnityEngine.UIElements.IMouseEvent (UI Toolkit): mouse event data shared by all mouse events.
namespace UnityEngine.UIElements
{
    public interface IMouseEvent
    {
        Vector2 mousePosition { get; }
        Vector2 localMousePosition { get; }
        Vector2 mouseDelta { get; }
        int clickCount { get; }
        int button { get; }
        int pressedButtons { get; }
    }
}
