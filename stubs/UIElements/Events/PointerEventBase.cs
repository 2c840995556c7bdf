// Stand-in for Unity's UnityEngine.UIElements.PointerEventBase (UI Toolkit): base of pointer events; the host or tests fill position, button and modifiers.
namespace UnityEngine.UIElements
{
    public abstract class PointerEventBase<T> : EventBase<T>, IPointerEvent, ILocalPositionEvent where T : PointerEventBase<T>, new()
    {
        void ILocalPositionEvent.ToLocal(VisualElement element)
        {
            Vector2 local = element.WorldToLocal(new Vector2(position.x, position.y));
            localPosition = new Vector3(local.x, local.y, position.z);
        }

        /// <summary>
        /// As in MouseEventBase, these setters are public here, where Unity's are protected.
        /// </summary>
        public int pointerId { get; set; }
        public string pointerType { get; set; } = PointerType.mouse;
        public bool isPrimary { get; set; } = true;
        public int button { get; set; }
        public int pressedButtons { get; set; }
        public Vector3 position { get; set; }
        public Vector3 localPosition { get; set; }
        public Vector3 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int clickCount { get; set; }
        public float pressure { get; set; }

        public static T GetPooled(IPointerEvent source)
        {
            T e = GetPooled();
            if (source != null)
            {
                e.pointerId = source.pointerId;
                e.pointerType = source.pointerType;
                e.isPrimary = source.isPrimary;
                e.button = source.button;
                e.pressedButtons = source.pressedButtons;
                e.position = source.position;
                e.localPosition = source.localPosition;
                e.deltaPosition = source.deltaPosition;
                e.deltaTime = source.deltaTime;
                e.clickCount = source.clickCount;
                e.pressure = source.pressure;
            }
            return e;
        }

        public static T GetPooled(Vector3 position, int button = 0, int clickCount = 1, int pointerId = 0)
        {
            T e = GetPooled();
            e.position = position;
            e.localPosition = position;
            e.button = button;
            e.clickCount = clickCount;
            e.pointerId = pointerId;
            return e;
        }
    }
}
