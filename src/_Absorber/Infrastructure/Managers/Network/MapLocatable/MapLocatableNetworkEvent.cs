/*
 * Relays the listed event types between peers through the local AbsorberEventHandler. On the
 * server, any raised event of those types is sent to the clients. On a client, an event raised
 * locally goes to the server, which passes it on to every other client. Events that arrive over
 * the network are flagged, so they are not relayed again. On despawn, a flagged NetworkEnd is
 * raised and the handler is reset.
 */
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Events;
using _Absorber.Core.Events.Absorber;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;
using _Absorber.Core.Network.Utils;
using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.Infrastructure.Managers.Network.MapLocatable
{
    public class MapLocatableNetworkEvent : AbsNetworkBehaviour
    {
        [SerializeField] private List<EventType> networkEventTypes = new();
        [SerializeField] private AbsorberEventHandler _eventHandler;
        
        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            if (_eventHandler == null) _eventHandler = GetComponentInChildren<AbsorberEventHandler>();

            foreach (var eventType in networkEventTypes)
            {
                // The server forwards every listed event it raises. A client forwards only
                // unflagged events, because flagged ones were delivered by InvokeEvent_ClientRPC.
                var unityAction = IsServer ? new UnityAction<AbsorberEventData>(
                    (e) => InvokeEvent_ClientRPC(eventType)) : new UnityAction<AbsorberEventData>(
                    (e) =>
                    {
                        if (!e.IsNetworkEvent)
                        {
                            //Client Bridge RPC when invoking levent through client
                            InvokeEventServerBridge_ServerRPC(eventType);
                        }
                    });
                _eventHandler.SubscribeToEvent(eventType, unityAction);
            }
        }

        public override void OnNetworkDespawn()
        {
            // The network flag stops a client subscription for NetworkEnd from relaying it to the
            // server during despawn.
            var endEvent = new AbsorberEventData { Type = EventType.NetworkEnd, IsNetworkEvent = true };
            _eventHandler.InvokeEvent(EventType.NetworkEnd, endEvent);
            base.OnNetworkDespawn();
            _eventHandler.ResetHandler();
        }

        [ClientRpc]
        private void InvokeEvent_ClientRPC(EventType eventType, ClientRpcParams clientRpcParams = default)
        {
            // On a host, the server already raised the event itself, so the client copy is
            // skipped.
            if (IsServer) return;

            var data = new AbsorberEventData
            {
                IsNetworkEvent = true,
                Type = eventType
            };
            _eventHandler.InvokeEvent(eventType, data);
        }

        /// <summary>
        /// Raises the event on the server unflagged. If the type is in the list, the server's
        /// subscription then broadcasts it to the clients.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        public void InvokeEvent_ServerRPC(EventType eventType)
        {
            var data = new AbsorberEventData
            {
                IsNetworkEvent = false,
                Type = eventType
            };
            _eventHandler.InvokeEvent(eventType, data);
        }

        [ServerRpc(RequireOwnership = false)]
        private void InvokeEventServerBridge_ServerRPC(EventType eventType, ServerRpcParams rpcParams = default)
        {
            var ids = NetworkManager.Singleton.ConnectedClientsIds.ToList();
            // The sender is left out because it already raised the event locally. For example,
            // with clients 0, 1 and 2, a call from 2 is sent to 0 and 1.
            ids.Remove(rpcParams.Receive.SenderClientId);

            var param = new ClientRpcParams
            {
                Send = new ClientRpcSendParams { TargetClientIds = ids }
            };
            InvokeEvent_ClientRPC(eventType, param);
        }
    }
}
