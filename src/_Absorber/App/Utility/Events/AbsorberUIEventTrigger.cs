/*
 * Turns UI callbacks from MRTK interactables, pinch sliders and string-named buttons into typed UI
 * events sent through the AbsorberUIEventHandler singleton. String arguments are parsed
 * case-insensitively into EventUIType, and names that do not parse are dropped without an error.
 * Toggle events first check the networked RPC instance. When it is spawned and tracks that event
 * type, the stored state is read from it, flipped, applied locally and sent out, and the local
 * handler is skipped. Otherwise the event goes straight to the local handler, carrying the toggle
 * state, color or slider value as its data.
 */
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.Singleton;
using Microsoft.MixedReality.Toolkit.UI;
using System;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

namespace _Absorber.App.Utility.Events
{
    public class AbsorberUIEventTrigger : MonoBehaviour
    {
        private Microsoft.MixedReality.Toolkit.UI.Interactable _interactable;
        private PinchSlider _slider;
        
        private void Awake()
        {
            // Both components are optional. A missing one leaves its field null, and the toggle
            // and slider methods handle that with null-conditional access.
            _interactable = GetComponent<Microsoft.MixedReality.Toolkit.UI.Interactable>();
            _slider = GetComponent<PinchSlider>();
        }

        public void InvokeEvent(string eventName)
        {
            if (Enum.TryParse<EventUIType>(eventName, true, out var type))
            {                    
                // Data is this trigger component itself, so handlers can reach the sender. An
                // unknown name, such as a misspelt one, raises nothing.
                AbsorberUIEventHandler.Instance.InvokeEvent(type, new AbsorberUIEventData()
                {
                    Type = type,
                    Data = this
                });
            }
        }
        
        /// <summary>
        /// Typed overload called by AbsorberUIEventInvoker. No parsing happens here, so the handler
        /// is invoked on every call.
        /// </summary>
        public void InvokeEvent(EventUIType type, object data)
        {
            AbsorberUIEventHandler.Instance.InvokeEvent(type, new AbsorberUIEventData()
            {
                Type = type,
                Data = data
            });
        }

        public void InvokeToggleEvent(string eventName)
        {
            if (Enum.TryParse<EventUIType>(eventName, true, out var type))
            {
                // Nullable bool: it is null when there is no Interactable, and on the local path
                // that null is what the event carries as data.
                var toggled =  _interactable?.IsToggled;
                
                if (AbsorberUINetworkEventRPC.Instance?.IsSpawned ?? false)
                {
                    if (AbsorberUINetworkEventRPC.Instance?.IsEventTypeInList(type) ?? false)
                    {
                         // The networked state overrides the local toggle, and the new value is
                         // its inverse. For example, a stored true makes both calls below send
                         // false.
                         toggled = AbsorberUINetworkEventRPC.Instance.GetGUIToggleStateByType(type).value;
                        
                        AbsorberUINetworkEventRPC.Instance.ToggleEvent(type, !toggled.Value);
                        AbsorberUINetworkEventRPC.Instance.SendOutNetworkedEvent(type, !toggled.Value);
                        return;
                    }
                }
                
                AbsorberUIEventHandler.Instance.InvokeEvent(type, new AbsorberUIEventData()
                {
                    Type = type,
                    Data = toggled
                });
            }
        }

        /// <summary>
        /// Static form for callers without a trigger component. The passed value is used only on
        /// the local path; the networked path replaces it with the inverse of the stored state.
        /// </summary>
        public static void InvokeToggleEvent(EventUIType eventType, bool value)
        {
            if (AbsorberUINetworkEventRPC.Instance?.IsSpawned ?? false)
            {
                if (AbsorberUINetworkEventRPC.Instance?.IsEventTypeInList(eventType) ?? false)
                {
                    value = AbsorberUINetworkEventRPC.Instance.GetGUIToggleStateByType(eventType).value;
                    
                    AbsorberUINetworkEventRPC.Instance.ToggleEvent(eventType, !value);
                    AbsorberUINetworkEventRPC.Instance.SendOutNetworkedEvent(eventType, !value);
                    return;
                }
            }
                    
            AbsorberUIEventHandler.Instance.InvokeEvent(eventType, new AbsorberUIEventData()
            {
                Type = eventType,
                Data = value
            });
        }

        public void InvokeToggleEventOff(string eventName)
        {
            // Unlike the toggle methods, this sets the state to false instead of flipping it, on
            // both the network and the local path.
            if (!Enum.TryParse(eventName, true, out EventUIType eventType))
            {
                return;
            }
            
            
            // As in the other methods, the network path is used only when the network instance
            // exists and is spawned.
            if ((AbsorberUINetworkEventRPC.Instance?.IsSpawned ?? false) && AbsorberUINetworkEventRPC.Instance.IsEventTypeInList(eventType))
            {
                AbsorberUINetworkEventRPC.Instance.ToggleEvent(eventType, false);
                AbsorberUINetworkEventRPC.Instance.SendOutNetworkedEvent(eventType, false);
                return;
            }
                        
            AbsorberUIEventHandler.Instance.InvokeEvent(eventType, new AbsorberUIEventData()
            {
                Type = eventType,
                Data = false
            });
        }

        public void InvokeColorChange(string color)
        {
            // Accepts HTML color strings such as "#FF0000" or named colors such as "red". Strings
            // that do not parse raise no event.
            if (UnityEngine.ColorUtility.TryParseHtmlString(color, out var result))
            {
                AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.CHANGE_COLOR, new AbsorberUIEventData()
                {
                    Type = EventUIType.CHANGE_COLOR,
                    Data = result
                });
            }
        }

        public void InvokePinchSliderValueChange(string eventName)
        {
            if (Enum.TryParse<EventUIType>(eventName, true, out var type))
            {
                // Without a PinchSlider the value falls back to 0, so the event still fires,
                // carrying 0f.
                var value = _slider?.SliderValue ?? 0f;
                
                AbsorberUIEventHandler.Instance.InvokeEvent(type, new AbsorberUIEventData()
                {
                    Type = type,
                    Data = value
                });
            }
        }
    }
}
