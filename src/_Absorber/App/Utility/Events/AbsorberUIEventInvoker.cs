/*
 * Forwards a UI action to the AbsorberUIEventTrigger on the same GameObject: TriggerEvent sends
 * the inspector-chosen event type with this component as its data. The trigger is looked up once
 * and cached.
 */
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Extensions.Logging;
using UnityEngine;

namespace _Absorber.App.Utility.Events
{
    [RequireComponent(typeof(AbsorberUIEventTrigger))]
    public class AbsorberUIEventInvoker : MonoBehaviour
    {
        private AbsorberUIEventTrigger _eventTrigger;
        
        [SerializeField]
        private EventUIType type;

        private AbsorberUIEventTrigger EventTrigger => _eventTrigger ??= GetComponent<AbsorberUIEventTrigger>();
        
        public void TriggerEvent()
        {
            EventTrigger.InvokeEvent(type, this);
        }
    }
}
