using Unity.Netcode;

namespace _Absorber.Core.Events.AbsorberUI
{
    public partial class AbsorberUINetworkEventRPC
    {
        /// <summary>
        /// Every peer raises a shared toggle's new value as a local UI event, marked as coming
        /// from the network. Events listed in filteredEvents stay local and are not raised here.
        /// </summary>
        private void NetworkedToggleStates_OnListChanged(NetworkListEvent<GUIToggleState> changeEvent)
        {
            switch (changeEvent.Type)
            {
                case NetworkListEvent<GUIToggleState>.EventType.Add:
                case NetworkListEvent<GUIToggleState>.EventType.Insert:
                case NetworkListEvent<GUIToggleState>.EventType.Value:
                    RaiseLocal(changeEvent.Value.eventType, changeEvent.Value.value);
                    break;
            }
        }

        /// <summary>
        /// Raises a UI event on every peer with the value the wrapper carries (none, a bool, an
        /// int or a string).
        /// </summary>
        [Rpc(SendTo.ClientsAndHost)]
        private void UINetworkEvent_ClientRPC(EventUIType eventType, SerializationWrapper wrapper)
        {
            RaiseLocal(eventType, wrapper.Type == SerializationWrapper.SerializeType.None ? null : wrapper.Value);
        }

        /// <summary>
        /// A client's toggle change, applied by the server to the shared list.
        /// </summary>
        [Rpc(SendTo.Server, RequireOwnership = false)]
        private void ToggleEvent_ServerRPC(EventUIType eventType, bool toggleValue)
        {
            ToggleEvent_ServerLogic(eventType, toggleValue);
        }

        /// <summary>
        /// Sends a one-off bool event through the server to every peer; the shared toggle list is
        /// left as it is.
        /// </summary>
        [Rpc(SendTo.Server, RequireOwnership = false)]
        private void SendOutNetworkedEvent_ServerRPC(EventUIType eventType, bool value)
        {
            UINetworkEvent_ClientRPC(eventType, new SerializationWrapper
            {
                Type = SerializationWrapper.SerializeType.Bool,
                Value = value
            });
        }

        private void RaiseLocal(EventUIType eventType, object data)
        {
            if (filteredEvents.Contains(eventType) || !AbsorberUIEventHandler.IsBuilt)
                return;

            AbsorberUIEventHandler.Instance.InvokeEvent(eventType, new AbsorberUIEventData
            {
                IsNetworkEvent = true,
                Type = eventType,
                Data = data
            });
        }
    }
}
