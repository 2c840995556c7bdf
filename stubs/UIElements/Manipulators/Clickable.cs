// Stand-in for Unity's UnityEngine.UIElements.Clickable (UI Toolkit): turns a press and release of the pointer on an element into a click.
using System;

namespace UnityEngine.UIElements
{
    public class Clickable : PointerManipulator
    {
        private readonly long m_Delay;
        private readonly long m_Interval;
        private IVisualElementScheduledItem m_Repeater;
        private int m_ActivePointerId = -1;

        public event Action<EventBase> clickedWithEventInfo;

        public event Action clicked;

        public Vector2 lastMousePosition { get; private set; }

        protected bool active { get; set; }

        public Clickable(Action handler, long delay, long interval) : this(handler)
        {
            m_Delay = delay;
            m_Interval = interval;
        }

        public Clickable(Action<EventBase> handler)
        {
            clickedWithEventInfo = handler;
            activators.Add(new ManipulatorActivationFilter { button = MouseButton.LeftMouse });
        }

        public Clickable(Action handler)
        {
            clicked = handler;
            activators.Add(new ManipulatorActivationFilter { button = MouseButton.LeftMouse });
        }

        protected override void RegisterCallbacksOnTarget()
        {
            target.RegisterCallback<PointerDownEvent>(OnPointerDown);
            target.RegisterCallback<PointerMoveEvent>(OnPointerMove);
            target.RegisterCallback<PointerUpEvent>(OnPointerUp);
            target.RegisterCallback<PointerCancelEvent>(OnPointerCancel);
        }

        protected override void UnregisterCallbacksFromTarget()
        {
            target.UnregisterCallback<PointerDownEvent>(OnPointerDown);
            target.UnregisterCallback<PointerMoveEvent>(OnPointerMove);
            target.UnregisterCallback<PointerUpEvent>(OnPointerUp);
            target.UnregisterCallback<PointerCancelEvent>(OnPointerCancel);
            Reset();
        }

        private bool IsOverTarget(Vector2 localPosition)
        {
            // No layout engine: an element that was never given a size counts as hit.
            return target.layout.width <= 0f || target.layout.height <= 0f || target.ContainsPoint(localPosition);
        }

        protected void OnPointerDown(PointerDownEvent evt)
        {
            if (active || !CanStartManipulation(evt))
                return;
            active = true;
            m_ActivePointerId = evt.pointerId;
            lastMousePosition = evt.localPosition;
            target.CapturePointer(evt.pointerId);
            // A repeating Clickable gives no click on the press here; Unity's clicks once at once
            // when the press lands on the element, then repeats on the timer.
            if (m_Interval > 0)
            {
                m_Repeater = target.schedule.Execute(() =>
                {
                    if (active && IsOverTarget(lastMousePosition))
                        Invoke(null);
                }).Every(m_Interval).StartingIn(m_Delay);
            }
            evt.StopImmediatePropagation();
        }

        protected void OnPointerMove(PointerMoveEvent evt)
        {
            if (!active || evt.pointerId != m_ActivePointerId)
                return;
            lastMousePosition = evt.localPosition;
            evt.StopPropagation();
        }

        protected void OnPointerUp(PointerUpEvent evt)
        {
            if (!active || evt.pointerId != m_ActivePointerId || !CanStopManipulation(evt))
                return;
            lastMousePosition = evt.localPosition;
            bool over = IsOverTarget(evt.localPosition);
            Reset();
            if (over && m_Interval <= 0)
                Invoke(evt);
            evt.StopPropagation();
        }

        private void OnPointerCancel(PointerCancelEvent evt)
        {
            if (active && evt.pointerId == m_ActivePointerId)
                Reset();
        }

        private void Reset()
        {
            if (target != null && m_ActivePointerId >= 0)
                target.ReleasePointer(m_ActivePointerId);
            m_Repeater?.Pause();
            m_Repeater = null;
            active = false;
            m_ActivePointerId = -1;
        }

        protected void Invoke(EventBase evt)
        {
            clicked?.Invoke();
            clickedWithEventInfo?.Invoke(evt);
        }

        /// <summary>Fires the click as a completed press would (used by Button when it gets a navigation submit).</summary>
        internal void SimulateSingleClick(EventBase evt) => Invoke(evt);
    }
}
