// Stand-in for Unity's UnityEngine.UIElements.EventBase (UI Toolkit): an event routed through the element tree.
using System;

namespace UnityEngine.UIElements
{
    public abstract class EventBase : IDisposable
    {
        private static long s_NextTypeId;
        private static readonly System.Diagnostics.Stopwatch s_Clock = System.Diagnostics.Stopwatch.StartNew();

        protected static long RegisterEventType() => ++s_NextTypeId;

        public abstract long eventTypeId { get; }
        public long timestamp { get; private set; }
        public bool bubbles { get; protected set; } = true;
        public bool tricklesDown { get; protected set; } = true;
        public IEventHandler target { get; set; }
        public IEventHandler currentTarget { get; internal set; }
        public PropagationPhase propagationPhase { get; internal set; }
        public bool isPropagationStopped { get; private set; }
        public bool isImmediatePropagationStopped { get; private set; }
        public bool isDefaultPrevented { get; private set; }
        public bool dispatch { get; internal set; }
        public virtual bool pooled { get; protected set; }

        protected EventBase()
        {
            Init();
        }

        protected virtual void Init()
        {
            timestamp = s_Clock.ElapsedMilliseconds;
            target = null;
            currentTarget = null;
            propagationPhase = PropagationPhase.None;
            isPropagationStopped = false;
            isImmediatePropagationStopped = false;
            isDefaultPrevented = false;
            dispatch = false;
        }

        public void StopPropagation() => isPropagationStopped = true;

        public void StopImmediatePropagation()
        {
            isPropagationStopped = true;
            isImmediatePropagationStopped = true;
        }

        public void PreventDefault() => isDefaultPrevented = true;

        public virtual void Dispose() { }
    }

    public abstract class EventBase<T> : EventBase where T : EventBase<T>, new()
    {
        private static readonly long s_TypeId = RegisterEventType();

        public static long TypeId() => s_TypeId;

        public override long eventTypeId => s_TypeId;

        /// <summary>
        /// Every call builds a new event and Dispose does nothing, so nothing is ever reused,
        /// unlike Unity, which takes events from a pool and returns them to it on Dispose.
        /// </summary>
        public static T GetPooled()
        {
            T evt = new T();
            evt.pooled = true;
            return evt;
        }

        public static T GetPooled(EventBase e)
        {
            T evt = GetPooled();
            if (e != null)
                evt.target = e.target;
            return evt;
        }
    }
}
