// Stand-in for Unity.Netcode.NetworkBehaviourReference (Netcode for GameObjects): a NetworkBehaviour named by its object's network id and its index.
using System;

namespace Unity.Netcode
{
    public struct NetworkBehaviourReference : INetworkSerializable, IEquatable<NetworkBehaviourReference>
    {
        private NetworkObjectReference m_NetworkObjectReference;
        private ushort m_NetworkBehaviourId;

        public NetworkBehaviourReference(NetworkBehaviour networkBehaviour)
        {
            if (networkBehaviour == null)
                throw new ArgumentNullException(nameof(networkBehaviour));
            if (networkBehaviour.NetworkObject == null)
                throw new ArgumentException($"Cannot create {nameof(NetworkBehaviourReference)} from {nameof(NetworkBehaviour)} without a {nameof(NetworkObject)}.");
            m_NetworkObjectReference = networkBehaviour.NetworkObject;
            m_NetworkBehaviourId = networkBehaviour.NetworkBehaviourId;
        }

        public bool TryGet(out NetworkBehaviour networkBehaviour, NetworkManager networkManager = null)
        {
            networkBehaviour = GetInternal(this, networkManager);
            return networkBehaviour != null;
        }

        public bool TryGet<T>(out T networkBehaviour, NetworkManager networkManager = null) where T : NetworkBehaviour
        {
            networkBehaviour = GetInternal(this, networkManager) as T;
            return networkBehaviour != null;
        }

        private static NetworkBehaviour GetInternal(NetworkBehaviourReference networkBehaviourRef, NetworkManager networkManager = null) =>
            networkBehaviourRef.m_NetworkObjectReference.TryGet(out var networkObject, networkManager)
                ? networkObject.GetNetworkBehaviourAtOrderIndex(networkBehaviourRef.m_NetworkBehaviourId)
                : null;

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            m_NetworkObjectReference.NetworkSerialize(serializer);
            serializer.SerializeValue(ref m_NetworkBehaviourId);
        }

        public bool Equals(NetworkBehaviourReference other) =>
            m_NetworkObjectReference.Equals(other.m_NetworkObjectReference) && m_NetworkBehaviourId == other.m_NetworkBehaviourId;

        public override bool Equals(object obj) => obj is NetworkBehaviourReference other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(m_NetworkObjectReference, m_NetworkBehaviourId);

        public static implicit operator NetworkBehaviour(NetworkBehaviourReference networkBehaviourRef) => GetInternal(networkBehaviourRef);

        public static implicit operator NetworkBehaviourReference(NetworkBehaviour networkBehaviour) => new NetworkBehaviourReference(networkBehaviour);
    }
}
