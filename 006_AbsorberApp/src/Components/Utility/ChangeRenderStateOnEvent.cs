using _Absorber.Core.Events;
using _Absorber.Core.Events.Absorber;
using _Absorber.Infrastructure.Managers.Network.Render;
using UnityEngine;
using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.App.Components.Utility
{
    /// <summary>
    /// Shows or hides a target on two events; uses the render layer element when present, else the
    /// GameObject's active state.
    /// </summary>
    public class ChangeRenderStateOnEvent : MonoBehaviour
    {
        [SerializeField] private GameObject renderTarget;
        [SerializeField] private RenderLayerElement renderElement;
        [SerializeField] private EventType startRenderEvent = EventType.SendStartRender;
        [SerializeField] private EventType stopRenderEvent;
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

            // With no event handler among the parents nothing subscribes and the target never
            // changes.
            GetComponentInParent<AbsorberEventHandler>()
                ?.SubscribeToEvent(startRenderEvent, SetRenderStart);
            GetComponentInParent<AbsorberEventHandler>()
                ?.SubscribeToEvent(stopRenderEvent, SetRenderStop);
        }

        private void OnDestroy()
        {
            GetComponentInParent<AbsorberEventHandler>()
                ?.UnsubscribeToEvent(startRenderEvent, SetRenderStart);
            GetComponentInParent<AbsorberEventHandler>()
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
            if(renderElement == null)
            {
                renderTarget.SetActive(status);
                return;
            }
            // This component is passed as the requester to the render element.
            renderElement.SetElementStatus(status, this);
        }
    }
}
