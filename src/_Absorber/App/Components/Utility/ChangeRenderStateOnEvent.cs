/*
 * Shows or hides a target object in response to two configurable events raised by the nearest
 * AbsorberEventHandler among its parents. Start fills in defaults: the target falls back to this
 * GameObject, and the element falls back to the target's RenderLayerElement. It then subscribes
 * both handlers, and OnDestroy unsubscribes them. Each event routes through SetRenderingState,
 * which prefers the RenderLayerElement and otherwise toggles the target's active flag directly.
 */
using _Absorber.Core.Events;
using _Absorber.Core.Events.Absorber;
using _Absorber.Infrastructure.Managers.Network.Render;
using UnityEngine;
using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.App.Components.Utility
{
    public class ChangeRenderStateOnEvent : MonoBehaviour
    {
        [SerializeField] private GameObject renderTarget;
        [SerializeField] private RenderLayerElement renderElement;
        [SerializeField] private EventType startRenderEvent = EventType.SendStartRender;
        /// <summary>
        /// If this is left unset in the inspector, it holds the enum's zero value.
        /// </summary>
        [SerializeField] private EventType stopRenderEvent;
        private AbsorberEventHandler _eventHandler;
        private void Start()
        {
            if (renderTarget == null)
            {
                renderTarget = gameObject;
            }

            if (renderElement == null)
            {
                renderElement = renderTarget.GetComponent<RenderLayerElement>();
            }

            // If no parent handler exists, the null-conditional calls skip subscribing, and this
            // component never reacts.
            _eventHandler = GetComponentInParent<AbsorberEventHandler>();
            _eventHandler
                ?.SubscribeToEvent(startRenderEvent, SetRenderStart);
            _eventHandler
                ?.SubscribeToEvent(stopRenderEvent, SetRenderStop);
        }

        private void OnDestroy()
        {
            // Uses the handler subscribed to in Start, even if the target hid this object since.
            _eventHandler
                ?.UnsubscribeToEvent(startRenderEvent, SetRenderStart);
            _eventHandler
                ?.UnsubscribeToEvent(stopRenderEvent, SetRenderStop);
        }

        private void SetRenderStart(AbsorberEventData e)
        {
            SetRenderingState(true);
        }

        private void SetRenderStop(AbsorberEventData e)
        {
            SetRenderingState(false);
        }

        private void SetRenderingState(bool status)
        {
            // With no RenderLayerElement on the target, the whole target GameObject is activated
            // or deactivated.
            if(renderElement == null)
            {
                renderTarget.SetActive(status);
                return;
            }
            // This component is passed along with the status, so the element knows which caller
            // requested the change.
            renderElement.SetElementStatus(status, this);
        }
    }
}
