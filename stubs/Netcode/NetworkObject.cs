// Stand-in for Unity.Netcode.NetworkObject (Netcode for GameObjects): identity, owner and spawn state of a networked GameObject.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Netcode
{
    [AddComponentMenu("Netcode/Network Object", -99)]
    [DisallowMultipleComponent]
    public sealed class NetworkObject : MonoBehaviour, ISerializationCallbackReceiver
    {
        public delegate bool VisibilityDelegate(ulong clientId);

        [HideInInspector]
        [SerializeField]
        internal uint GlobalObjectIdHash;

        public bool AlwaysReplicateAsRoot;

        public bool SynchronizeTransform = true;

        public bool ActiveSceneSynchronization;

        public bool SceneMigrationSynchronization = true;

        public bool SpawnWithObservers = true;

        public bool DontDestroyWithOwner;

        public bool AutoObjectParentSync = true;

        public VisibilityDelegate CheckObjectVisibility;

        private NetworkManager m_NetworkManager;
        private List<NetworkBehaviour> m_ChildNetworkBehaviours;

        /// <summary>The prefab identity (GlobalObjectIdHash); derived from the object's name when none was set.</summary>
        public uint PrefabIdHash
        {
            get
            {
                // Netcode for GameObjects assigns this hash in the editor from the object's
                // GlobalObjectId. This stub instead hashes the GameObject's name the first time
                // the hash is read, so two prefabs with the same name get the same id.
                if (GlobalObjectIdHash == 0)
                    GlobalObjectIdHash = Hash(gameObject.name);
                return GlobalObjectIdHash;
            }
        }

        /// <summary>
        /// What names an in-scene placed object on every peer (Unity bakes it into the scene): a hash of its scene's name and its
        /// path there (each step the object's name and its place among same-named siblings), taken when first asked.
        /// </summary>
        internal uint SceneObjectHash
        {
            get
            {
                if (m_SceneObjectHash != 0)
                    return m_SceneObjectHash;
                var path = "";
                for (var t = transform; t != null; t = t.parent)
                {
                    var siblings = t.parent != null
                        ? Enumerable.Range(0, t.parent.childCount).Select(t.parent.GetChild)
                        : gameObject.scene.GetRootGameObjects().Select(g => g.transform);
                    var index = siblings.TakeWhile(s => s != t).Count(s => s.name == t.name);
                    path = $"/{t.name}#{index}{path}";
                }
                return m_SceneObjectHash = Hash(gameObject.scene.name + path);
            }
        }

        private uint m_SceneObjectHash;

        private static uint Hash(string text)
        {
            var hash = 2166136261u;
            foreach (var c in text)
                hash = (hash ^ c) * 16777619u;
            return hash;
        }

        /// <summary>Unity gives a prefab its hash when the prefab is saved: here before it is first copied, so its instances carry it.</summary>
        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            if (gameObject.IsPrefabAsset)
                _ = PrefabIdHash;
        }

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
        }

        public NetworkManager NetworkManager => m_NetworkManager != null ? m_NetworkManager : NetworkManager.Singleton;

        public ulong NetworkObjectId { get; internal set; }

        public ulong OwnerClientId { get; internal set; }

        public bool IsSpawned { get; internal set; }

        public bool IsPlayerObject { get; internal set; }

        public bool? IsSceneObject { get; internal set; }

        public bool DestroyWithScene { get; set; }

        public bool IsLocalPlayer => IsPlayerObject && NetworkManager != null && NetworkManager.IsClient && OwnerClientId == NetworkManager.LocalClientId;

        public bool IsOwner => NetworkManager != null && OwnerClientId == NetworkManager.LocalClientId;

        public bool IsOwnedByServer => OwnerClientId == NetworkManager.ServerClientId;

        public bool HasAuthority => NetworkManager != null && NetworkManager.IsServer;

        internal List<NetworkBehaviour> ChildNetworkBehaviours
        {
            get
            {
                if (m_ChildNetworkBehaviours == null)
                {
                    m_ChildNetworkBehaviours = GetComponentsInChildren<NetworkBehaviour>(true)
                        .Where(b => b.GetComponentInParent<NetworkObject>(true) == this)
                        .ToList();
                }
                return m_ChildNetworkBehaviours;
            }
        }

        internal ushort GetNetworkBehaviourOrderIndex(NetworkBehaviour behaviour)
        {
            var index = ChildNetworkBehaviours.IndexOf(behaviour);
            return index < 0 ? (ushort)0 : (ushort)index;
        }

        public NetworkBehaviour GetNetworkBehaviourAtOrderIndex(ushort index) =>
            index < ChildNetworkBehaviours.Count ? ChildNetworkBehaviours[index] : null;

        /// <summary>
        /// This always returns true in this stub, and neither CheckObjectVisibility nor
        /// NetworkShow/NetworkHide changes it. Netcode for GameObjects answers from the object's
        /// observer list instead.
        /// </summary>
        public bool IsNetworkVisibleTo(ulong clientId) => true;

        /// <summary>
        /// This is empty in this stub. In Netcode for GameObjects it adds the client as an observer
        /// and spawns the object on that client.
        /// </summary>
        public void NetworkShow(ulong clientId)
        {
        }

        /// <summary>
        /// This is empty in this stub. In Netcode for GameObjects it removes the client as an
        /// observer and despawns the object on that client.
        /// </summary>
        public void NetworkHide(ulong clientId)
        {
        }

        public void Spawn(bool destroyWithScene = false) => SpawnInternal(NetworkManager.ServerClientId, false, destroyWithScene);

        public void SpawnWithOwnership(ulong clientId, bool destroyWithScene = false) => SpawnInternal(clientId, false, destroyWithScene);

        public void SpawnAsPlayerObject(ulong clientId, bool destroyWithScene = false) => SpawnInternal(clientId, true, destroyWithScene);

        private void SpawnInternal(ulong ownerClientId, bool playerObject, bool destroyWithScene)
        {
            var manager = NetworkManager;
            if (manager == null || !manager.IsListening)
                throw new NotListeningException($"{nameof(NetworkManager)} is not listening, start a server or host before spawning objects");
            if (!manager.IsServer)
                throw new NotServerException($"Only server can spawn {nameof(NetworkObject)}s");
            m_NetworkManager = manager;
            manager.SpawnManager.Spawn(this, ownerClientId, playerObject, destroyWithScene, false);
        }

        public void Despawn(bool destroy = true)
        {
            var manager = NetworkManager;
            if (!IsSpawned)
                return;
            if (manager == null || !manager.IsServer)
                throw new NotServerException($"Only server can despawn {nameof(NetworkObject)}s");
            manager.SpawnManager.Despawn(this, destroy);
        }

        public void ChangeOwnership(ulong newOwnerClientId)
        {
            var manager = NetworkManager;
            if (manager == null || !manager.IsServer)
                throw new NotServerException("Only the server can change ownership");
            if (!IsSpawned)
                throw new SpawnStateException("Object is not spawned");
            manager.SpawnManager.ChangeOwnership(this, newOwnerClientId);
        }

        public void RemoveOwnership() => ChangeOwnership(NetworkManager.ServerClientId);

        public bool TrySetParent(Transform parent, bool worldPositionStays = true)
        {
            if (parent == null)
                return TryRemoveParent(worldPositionStays);
            var parentObject = parent.GetComponent<NetworkObject>();
            return parentObject != null && TrySetParent(parentObject, worldPositionStays);
        }

        public bool TrySetParent(GameObject parent, bool worldPositionStays = true) =>
            parent == null ? TryRemoveParent(worldPositionStays) : TrySetParent(parent.transform, worldPositionStays);

        public bool TrySetParent(NetworkObject parent, bool worldPositionStays = true)
        {
            if (NetworkManager == null || !NetworkManager.IsServer || !IsSpawned || parent == null || !parent.IsSpawned)
                return false;
            transform.SetParent(parent.transform, worldPositionStays);
            foreach (var behaviour in ChildNetworkBehaviours)
                behaviour.OnNetworkObjectParentChanged(parent);
            NetworkManager.SpawnManager.SendParent(this);
            return true;
        }

        public bool TryRemoveParent(bool worldPositionStays = true)
        {
            if (NetworkManager == null || !NetworkManager.IsServer || !IsSpawned)
                return false;
            transform.SetParent(null, worldPositionStays);
            foreach (var behaviour in ChildNetworkBehaviours)
                behaviour.OnNetworkObjectParentChanged(null);
            NetworkManager.SpawnManager.SendParent(this);
            return true;
        }

        internal void ResetChildBehaviours() => m_ChildNetworkBehaviours = null;

        private void OnDestroy()
        {
            if (IsSpawned && NetworkManager != null && NetworkManager.SpawnManager != null)
                NetworkManager.SpawnManager.OnNetworkObjectDestroyed(this);
        }
    }
}
