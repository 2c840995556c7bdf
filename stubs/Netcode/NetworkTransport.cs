// Stand-in for Unity.Netcode.NetworkTransport (Netcode for GameObjects): base of transports, which carry the NetworkManager's
// messages to the peers and hand it their events (connect, data, disconnect).
using System;
using UnityEngine;

namespace Unity.Netcode
{
    public abstract class NetworkTransport : MonoBehaviour
    {
        public delegate void TransportEventDelegate(NetworkEvent eventType, ulong clientId, ArraySegment<byte> payload, float receiveTime);

        public event TransportEventDelegate OnTransportEvent;

        public abstract ulong ServerClientId { get; }

        public virtual bool IsSupported => true;

        protected void InvokeOnTransportEvent(NetworkEvent eventType, ulong clientId, ArraySegment<byte> payload, float receiveTime) =>
            OnTransportEvent?.Invoke(eventType, clientId, payload, receiveTime);

        public abstract void Send(ulong clientId, ArraySegment<byte> payload, NetworkDelivery networkDelivery);

        /// <summary>The next event that came in (Nothing when none); raises OnTransportEvent for it.</summary>
        public abstract NetworkEvent PollEvent(out ulong clientId, out ArraySegment<byte> payload, out float receiveTime);

        public abstract void DisconnectRemoteClient(ulong clientId);

        public abstract void DisconnectLocalClient();

        public abstract bool StartClient();

        public abstract bool StartServer();

        public abstract void Shutdown();

        public abstract void Initialize(NetworkManager networkManager = null);
    }
}
