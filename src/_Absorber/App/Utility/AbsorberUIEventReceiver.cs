/*
 * Forwards one kind of AbsorberUI event from the shared AbsorberUIEventHandler singleton to two
 * inspector-assigned UnityEvents, choosing between them by a boolean payload. It subscribes in
 * Awake and unsubscribes in OnDestroy with the same callback, and on start it replays any stored
 * metadata so it reflects state set before it existed.
 */
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Singleton;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace _Absorber.App.Utility
{
    /// <summary>
    /// Simple class that AbsorberUI filters, direct the player to UnityEvents
    /// </summary>
    public class AbsorberUIEventReceiver : SerializedMonoBehaviour
    {
        [SerializeField]
        private UnityEvent _onToggleOn = new UnityEvent();

        [SerializeField]
        private UnityEvent _onToggleOff = new UnityEvent();

        public EventUIType _listenedEvent;

        private void Awake()
        {
            MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.SubscribeToEvent(_listenedEvent, ToggleAction);

            // If the handler already holds data for this event, it is applied at once, so a
            // receiver created after the event last fired starts in the matching on or off state.
            if (MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.TryGetMetadata(_listenedEvent, out var metaData))
            {
                ToggleAction(metaData);
            }
        }

        private void OnDestroy()
        {
            MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.UnsubscribeToEvent(_listenedEvent, ToggleAction);
        }

        private void ToggleAction(AbsorberUIEventData e)
        {
            // Payloads that are not a bool are ignored, so neither UnityEvent fires.
            if (e.Data is bool value)
            {
                if (value)
                    _onToggleOn?.Invoke();
                else
                    _onToggleOff?.Invoke();
            }
        }
    }
}
