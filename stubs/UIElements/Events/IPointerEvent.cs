// Stand-in for Unity's UnityEngine.UIElements.IPointerEvent (UI Toolkit): pointer event data shared by all pointer events.
namespace UnityEngine.UIElements
{
    public interface IPointerEvent
    {
        int pointerId { get; }
        string pointerType { get; }
        bool isPrimary { get; }
        int button { get; }
        int pressedButtons { get; }
        Vector3 position { get; }
        Vector3 localPosition { get; }
        Vector3 deltaPosition { get; }
        float deltaTime { get; }
        int clickCount { get; }
        float pressure { get; }
    }
}
