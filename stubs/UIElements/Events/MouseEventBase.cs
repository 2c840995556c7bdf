// Stand-in for Unity's UnityEngine.UIElements.MouseEventBase (UI Toolkit): base of mouse events; the host or tests fill position, button and modifiers.
namespace UnityEngine.UIElements
{
    public abstract class MouseEventBase<T> : EventBase<T>, IMouseEvent, ILocalPositionEvent where T : MouseEventBase<T>, new()
    {
        void ILocalPositionEvent.ToLocal(VisualElement element)
        {
            localMousePosition = element.WorldToLocal(mousePosition);
        }

        /// <summary>
        /// These setters are public here; in Unity they are protected, so only the event classes
        /// set them.
        /// </summary>
        public Vector2 mousePosition { get; set; }
        public Vector2 localMousePosition { get; set; }
        public Vector2 mouseDelta { get; set; }
        public int clickCount { get; set; }
        public int button { get; set; }
        public int pressedButtons { get; set; }

        public static T GetPooled(Vector2 mousePosition, int button = 0, int clickCount = 1)
        {
            T e = GetPooled();
            e.mousePosition = mousePosition;
            e.localMousePosition = mousePosition;
            e.button = button;
            e.clickCount = clickCount;
            return e;
        }
    }
}
