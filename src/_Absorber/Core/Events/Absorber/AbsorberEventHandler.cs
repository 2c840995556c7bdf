/*
 * Keeps one UnityEvent per EventType value on each component instance and routes subscribe,
 * unsubscribe and invoke calls to it. Awake must run first, because it builds the dictionary and
 * the shared list of enum values that every other method looks up. Persistent subscriptions are
 * also kept in a list, so ResetHandler can drop every listener and then re-add only those.
 * Destroying the component raises EventType.OnDestroy with no payload to whatever is still
 * subscribed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace _Absorber.Core.Events.Absorber
{
        public class AbsorberEventData
        {
            public bool IsNetworkEvent;
            public EventType   Type;
            public object Data;
        }
        
        public class AbsorberEventHandler : MonoBehaviour
        {
            private readonly Dictionary<EventType, UnityEvent<AbsorberEventData>> _eventDict =
                new Dictionary<EventType, UnityEvent<AbsorberEventData>>();
            /// <summary>
            /// Static, so the enum values are read once and shared by every handler instance;
            /// ResetHandler relies on Awake having filled it.
            /// </summary>
            private static EventType[] _eventTypes;

            /// <summary>
            /// Kept in subscription order; a pair added twice is replayed twice by ResetHandler,
            /// and UnsubscribeToEventPersistant removes only the first equal pair.
            /// </summary>
            private List<KeyValuePair<EventType,UnityAction<AbsorberEventData>>> _persistantActions = new List<KeyValuePair<EventType, UnityAction<AbsorberEventData>>>();
            
            public void Awake()
            {
                _eventTypes ??= (EventType[])Enum.GetValues(typeof(EventType));
                foreach (EventType eventType in _eventTypes)
                {
                    _eventDict[eventType] = new UnityEvent<AbsorberEventData>();
                }
            }

            public void ResetHandler()
            {
                foreach (EventType eventType in _eventTypes)
                {
                    // Clears persistent and plain listeners alike; the loop below restores only
                    // the persistent ones, so plain subscribers must subscribe again after a
                    // reset.
                    _eventDict[eventType].RemoveAllListeners();
                }

                foreach (var pair in _persistantActions)
                {
                    SubscribeToEvent(pair.Key,pair.Value);
                }
            }

            private void OnDestroy()
            {
                InvokeEvent(EventType.OnDestroy); // SEND OUT A DESTROY ONA DESTROY!!!!
            }

            public void SubscribeToEventPersistant(EventType type, UnityAction<AbsorberEventData> action)
            {
                _persistantActions.Add(new KeyValuePair<EventType, UnityAction<AbsorberEventData>>(type,action));
                SubscribeToEvent(type,action);
            }

            public void SubscribeToEvent(EventType type, UnityAction<AbsorberEventData> action)
            {
                // The dictionary indexer throws KeyNotFoundException if Awake has not yet filled
                // the dictionary.
                _eventDict[type]?.AddListener(action);
            }
            
            public void UnsubscribeToEventPersistant(EventType type, UnityAction<AbsorberEventData> action)
            {
                _persistantActions.Remove(new KeyValuePair<EventType, UnityAction<AbsorberEventData>>(type,action));
                UnsubscribeToEvent(type,action);
            }

            public void UnsubscribeToEvent(EventType type, UnityAction<AbsorberEventData> action)
            {
                _eventDict[type]?.RemoveListener(action);
            }
            
            
            public void InvokeEvent(EventType type, object o = null)
            {
                // Builds the payload with IsNetworkEvent left false; callers that need the flag
                // use the overload below.
                InvokeEvent(type, new AbsorberEventData(){Type = type,Data = o});
                
            }
            
            public void InvokeEvent(EventType type, AbsorberEventData metadata)
            {
                _eventDict[type]?.Invoke(metadata);
            }
        }
        
        
}
