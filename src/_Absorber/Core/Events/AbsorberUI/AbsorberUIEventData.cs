/*
 * Payload handed to UI event listeners: the event type, an untyped data value and a network flag.
 */
using UnityEngine;

namespace _Absorber.Core.Events.AbsorberUI
{
    public class AbsorberUIEventData
    {
        public bool IsNetworkEvent;
        public EventUIType Type;
        public object Data;
    }
}
