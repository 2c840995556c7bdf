// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.BaseEventSystem: keeps handlers by interface and dispatches events to them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Microsoft.MixedReality.Toolkit
{
    public abstract class BaseEventSystem : BaseService, IMixedRealityEventSystem
    {
        /// <summary>
        /// Handlers are kept per event system instance here, whereas MRTK's BaseEventSystem keeps
        /// them in a static EventHandlersByType dictionary shared by all of its event systems.
        /// </summary>
        private readonly Dictionary<Type, List<IEventSystemHandler>> handlersByType = new Dictionary<Type, List<IEventSystemHandler>>();

        public List<GameObject> EventListeners { get; } = new List<GameObject>();

        /// <summary>Handlers registered for interface T, in registration order.</summary>
        public IReadOnlyList<IEventSystemHandler> GetHandlers<T>() where T : IEventSystemHandler
        {
            return handlersByType.TryGetValue(typeof(T), out var list) ? list : (IReadOnlyList<IEventSystemHandler>)Array.Empty<IEventSystemHandler>();
        }

        public virtual void HandleEvent<T>(BaseEventData eventData, ExecuteEvents.EventFunction<T> eventHandler) where T : IEventSystemHandler
        {
            if (eventData == null || eventHandler == null)
            {
                return;
            }

            if (handlersByType.TryGetValue(typeof(T), out var handlers))
            {
                // A handler may unregister itself while handling the event.
                foreach (IEventSystemHandler handler in handlers.ToArray())
                {
                    if (handler is T typed && !IsDestroyed(handler))
                    {
                        eventHandler(typed, eventData);
                    }
                }
            }

            foreach (GameObject listener in EventListeners.ToArray())
            {
                ExecuteOn(listener, eventData, eventHandler);
            }
        }

        /// <summary>A handler registered for T also handles the handler interfaces T extends (a handler of a derived pointer interface gets pointer events).</summary>
        private static IEnumerable<Type> HandlerTypes<T>()
        {
            yield return typeof(T);
            foreach (Type parent in typeof(T).GetInterfaces())
            {
                if (parent != typeof(IEventSystemHandler) && typeof(IEventSystemHandler).IsAssignableFrom(parent)) yield return parent;
            }
        }

        public virtual void RegisterHandler<T>(IEventSystemHandler handler) where T : IEventSystemHandler
        {
            if (handler == null)
            {
                return;
            }

            foreach (Type type in HandlerTypes<T>())
            {
                if (!handlersByType.TryGetValue(type, out var list))
                {
                    list = new List<IEventSystemHandler>();
                    handlersByType.Add(type, list);
                }

                if (!list.Contains(handler))
                {
                    list.Add(handler);
                }
            }
        }

        public virtual void UnregisterHandler<T>(IEventSystemHandler handler) where T : IEventSystemHandler
        {
            foreach (Type type in HandlerTypes<T>())
            {
                if (handler != null && handlersByType.TryGetValue(type, out var list))
                {
                    list.Remove(handler);
                }
            }
        }

        public virtual void Register(GameObject listener)
        {
            if (listener != null && !EventListeners.Contains(listener))
            {
                EventListeners.Add(listener);
            }
        }

        public virtual void Unregister(GameObject listener)
        {
            EventListeners.Remove(listener);
        }

        /// <summary>Calls the handler on every component of the object that implements T; true when one was found.</summary>
        protected static bool ExecuteOn<T>(GameObject target, BaseEventData eventData, ExecuteEvents.EventFunction<T> eventHandler) where T : IEventSystemHandler
        {
            if (target == null)
            {
                return false;
            }

            bool found = false;
            foreach (Component component in target.GetComponents<Component>())
            {
                if (component is T typed && (!(component is Behaviour behaviour) || behaviour.isActiveAndEnabled))
                {
                    eventHandler(typed, eventData);
                    found = true;
                }
            }

            return found;
        }

        /// <summary>Like ExecuteEvents.ExecuteHierarchy: the first object from target up its parents that handles T gets the event.</summary>
        protected static GameObject ExecuteHierarchy<T>(GameObject target, BaseEventData eventData, ExecuteEvents.EventFunction<T> eventHandler) where T : IEventSystemHandler
        {
            Transform current = target != null ? target.transform : null;
            while (current != null)
            {
                if (ExecuteOn(current.gameObject, eventData, eventHandler))
                {
                    return current.gameObject;
                }

                current = current.parent;
            }

            return null;
        }

        private static bool IsDestroyed(IEventSystemHandler handler)
        {
            return handler is UnityEngine.Object unityObject && unityObject == null;
        }
    }
}
