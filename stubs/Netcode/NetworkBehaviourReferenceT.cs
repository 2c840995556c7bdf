// Stand-in for Unity.Netcode.NetworkBehaviourReference<T> (Netcode for GameObjects): a typed reference to a NetworkBehaviour.
using System;

namespace Unity.Netcode
{
    public struct NetworkBehaviourReference<T> : INetworkSerializable, IEquatable<NetworkBehaviourReference<T>> where T : NetworkBehaviour
    {
        private NetworkBehaviourReference m_Reference;

        public NetworkBehaviourReference(T networkBehaviour)
        {
            m_Reference = new NetworkBehaviourReference(networkBehaviour);
        }

        public bool TryGet(out T networkBehaviour, NetworkManager networkManager = null) => m_Reference.TryGet(out networkBehaviour, networkManager);

        public void NetworkSerialize<TReaderWriter>(BufferSerializer<TReaderWriter> serializer) where TReaderWriter : IReaderWriter =>
            m_Reference.NetworkSerialize(serializer);

        public bool Equals(NetworkBehaviourReference<T> other) => m_Reference.Equals(other.m_Reference);

        public override bool Equals(object obj) => obj is NetworkBehaviourReference<T> other && Equals(other);

        public override int GetHashCode() => m_Reference.GetHashCode();

        public static implicit operator T(NetworkBehaviourReference<T> networkBehaviourRef) => networkBehaviourRef.TryGet(out var behaviour) ? behaviour : null;

        public static implicit operator NetworkBehaviourReference<T>(T networkBehaviour) => new NetworkBehaviourReference<T>(networkBehaviour);
    }
}
