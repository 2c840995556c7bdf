// Stand-in for Unity.Netcode.NetworkTransport (Netcode for GameObjects): base of transports; here nothing goes on the wire.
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

        internal void RaiseTransportEvent(NetworkEvent eventType, ulong clientId, ArraySegment<byte> payload, float receiveTime) =>
            InvokeOnTransportEvent(eventType, clientId, payload, receiveTime);

        public abstract bool StartClient();

        public abstract bool StartServer();

        public abstract void Shutdown();

        public abstract void Initialize(NetworkManager networkManager = null);
    }
}
