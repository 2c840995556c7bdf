// Stand-in for Unity.Netcode.NetworkObjectReference (Netcode for GameObjects): a NetworkObject named by its network id.
using System;
using UnityEngine;

namespace Unity.Netcode
{
    public struct NetworkObjectReference : INetworkSerializable, IEquatable<NetworkObjectReference>
    {
        private ulong m_NetworkObjectId;

        public ulong NetworkObjectId
        {
            get => m_NetworkObjectId;
            internal set => m_NetworkObjectId = value;
        }

        public NetworkObjectReference(NetworkObject networkObject)
        {
            if (networkObject == null)
                throw new ArgumentNullException(nameof(networkObject));
            if (!networkObject.IsSpawned)
                throw new ArgumentException($"{nameof(NetworkObjectReference)} can only be created from spawned {nameof(NetworkObject)}s.");
            m_NetworkObjectId = networkObject.NetworkObjectId;
        }

        public NetworkObjectReference(GameObject gameObject)
        {
            if (gameObject == null)
                throw new ArgumentNullException(nameof(gameObject));
            var networkObject = gameObject.GetComponent<NetworkObject>();
            if (networkObject == null)
                throw new ArgumentException($"Cannot create {nameof(NetworkObjectReference)} from {nameof(GameObject)} without a {nameof(NetworkObject)} component.");
            this = new NetworkObjectReference(networkObject);
        }

        public bool TryGet(out NetworkObject networkObject, NetworkManager networkManager = null)
        {
            networkObject = Resolve(this, networkManager);
            return networkObject != null;
        }

        private static NetworkObject Resolve(NetworkObjectReference networkObjectRef, NetworkManager networkManager = null)
        {
            networkManager ??= NetworkManager.Singleton;
            // With no manager or spawn manager, this stub resolves to null; Netcode reads the
            // singleton's spawn manager directly and would throw here instead.
            if (networkManager == null || networkManager.SpawnManager == null)
                return null;
            networkManager.SpawnManager.SpawnedObjects.TryGetValue(networkObjectRef.m_NetworkObjectId, out var networkObject);
            return networkObject;
        }

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter => serializer.SerializeValue(ref m_NetworkObjectId);

        public bool Equals(NetworkObjectReference other) => m_NetworkObjectId == other.m_NetworkObjectId;

        public override bool Equals(object obj) => obj is NetworkObjectReference other && Equals(other);

        public override int GetHashCode() => m_NetworkObjectId.GetHashCode();

        public override string ToString() => $"NetworkObjectReference({m_NetworkObjectId})";

        public static implicit operator NetworkObject(NetworkObjectReference networkObjectRef) => Resolve(networkObjectRef);

        public static implicit operator NetworkObjectReference(NetworkObject networkObject) => new NetworkObjectReference(networkObject);

        public static implicit operator GameObject(NetworkObjectReference networkObjectRef)
        {
            var networkObject = Resolve(networkObjectRef);
            return networkObject != null ? networkObject.gameObject : null;
        }

        public static implicit operator NetworkObjectReference(GameObject gameObject) => new NetworkObjectReference(gameObject);
    }
}
