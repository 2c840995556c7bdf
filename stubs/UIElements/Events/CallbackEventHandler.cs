// Stand-in for Unity's UnityEngine.UIElements.CallbackEventHandler (UI Toolkit): registered callbacks and event dispatch with trickle-down and bubbling.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public abstract class CallbackEventHandler : IEventHandler
    {
        private sealed class Registration
        {
            public long TypeId;
            public Delegate Key;
            public object UserArgs;
            public TrickleDown Phase;
            public Action<EventBase> Invoke;
        }

        private List<Registration> _callbacks;

        internal virtual CallbackEventHandler EventParent => null;

        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback, TrickleDown useTrickleDown = TrickleDown.NoTrickleDown)
            where TEventType : EventBase<TEventType>, new()
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));
            long typeId = EventBase<TEventType>.TypeId();
            if (Find(typeId, callback, useTrickleDown) >= 0)
                return;
            (_callbacks ??= new List<Registration>()).Add(new Registration
            {
                TypeId = typeId, Key = callback, Phase = useTrickleDown,
                Invoke = e => callback((TEventType)e)
            });
        }

        public void RegisterCallback<TEventType, TUserArgsType>(EventCallback<TEventType, TUserArgsType> callback, TUserArgsType userArgs, TrickleDown useTrickleDown = TrickleDown.NoTrickleDown)
            where TEventType : EventBase<TEventType>, new()
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));
            long typeId = EventBase<TEventType>.TypeId();
            int index = Find(typeId, callback, useTrickleDown);
            if (index >= 0)
                _callbacks.RemoveAt(index);
            (_callbacks ??= new List<Registration>()).Add(new Registration
            {
                TypeId = typeId, Key = callback, UserArgs = userArgs, Phase = useTrickleDown,
                Invoke = e => callback((TEventType)e, userArgs)
            });
        }

        public void RegisterCallbackOnce<TEventType>(EventCallback<TEventType> callback, TrickleDown useTrickleDown = TrickleDown.NoTrickleDown)
            where TEventType : EventBase<TEventType>, new()
        {
            EventCallback<TEventType> once = null;
            once = e =>
            {
                UnregisterCallback(once, useTrickleDown);
                callback(e);
            };
            RegisterCallback(once, useTrickleDown);
        }

        public void UnregisterCallback<TEventType>(EventCallback<TEventType> callback, TrickleDown useTrickleDown = TrickleDown.NoTrickleDown)
            where TEventType : EventBase<TEventType>, new()
        {
            int index = Find(EventBase<TEventType>.TypeId(), callback, useTrickleDown);
            if (index >= 0)
                _callbacks.RemoveAt(index);
        }

        public void UnregisterCallback<TEventType, TUserArgsType>(EventCallback<TEventType, TUserArgsType> callback, TrickleDown useTrickleDown = TrickleDown.NoTrickleDown)
            where TEventType : EventBase<TEventType>, new()
        {
            int index = Find(EventBase<TEventType>.TypeId(), callback, useTrickleDown);
            if (index >= 0)
                _callbacks.RemoveAt(index);
        }

        private int Find(long typeId, Delegate key, TrickleDown phase)
        {
            if (_callbacks == null || key == null)
                return -1;
            for (int i = 0; i < _callbacks.Count; i++)
            {
                Registration r = _callbacks[i];
                if (r.TypeId == typeId && r.Phase == phase && Equals(r.Key, key))
                    return i;
            }
            return -1;
        }

        public bool HasTrickleDownHandlers() => _callbacks != null && _callbacks.Exists(r => r.Phase == TrickleDown.TrickleDown);

        public bool HasBubbleUpHandlers() => _callbacks != null && _callbacks.Exists(r => r.Phase == TrickleDown.NoTrickleDown);

        internal void InvokeCallbacks(EventBase evt, PropagationPhase phase)
        {
            if (_callbacks == null)
                return;
            long typeId = evt.eventTypeId;
            Registration[] snapshot = _callbacks.ToArray();
            foreach (Registration r in snapshot)
            {
                if (r.TypeId != typeId)
                    continue;
                bool trickle = r.Phase == TrickleDown.TrickleDown;
                bool matches = phase switch
                {
                    PropagationPhase.TrickleDown => trickle,
                    PropagationPhase.BubbleUp => !trickle,
                    PropagationPhase.AtTarget => true,
                    _ => false
                };
                if (!matches || !_callbacks.Contains(r))
                    continue;
                r.Invoke(evt);
                if (evt.isImmediatePropagationStopped)
                    return;
            }
        }

        /// <summary>Dispatches at once: trickle-down from the root, the target, then bubbling to the root.</summary>
        public virtual void SendEvent(EventBase e)
        {
            if (e == null)
                return;
            e.target ??= this;
            EventDispatcher.Dispatch(e, this);
        }

        public virtual void HandleEvent(EventBase evt)
        {
            if (evt == null)
                return;
            switch (evt.propagationPhase)
            {
                case PropagationPhase.TrickleDown:
                case PropagationPhase.AtTarget:
                case PropagationPhase.BubbleUp:
                    if (!evt.isPropagationStopped || evt.propagationPhase == PropagationPhase.AtTarget)
                        InvokeCallbacks(evt, evt.propagationPhase);
                    break;
                case PropagationPhase.DefaultActionAtTarget:
                    // The at-target default action runs here even after PreventDefault, unlike
                    // Unity, which skips it for a prevented event.
                    ExecuteDefaultActionAtTarget(evt);
                    break;
                case PropagationPhase.DefaultAction:
                    ExecuteDefaultAction(evt);
                    break;
            }
        }

        protected virtual void ExecuteDefaultActionAtTarget(EventBase evt) { }

        protected virtual void ExecuteDefaultAction(EventBase evt) { }

        [Obsolete("Use HandleEventBubbleUp")]
        protected virtual void HandleEventBubbleUp(EventBase evt) { }

        protected virtual void HandleEventTrickleDown(EventBase evt) { }
    }
}
