// Stand-in for Unity.Netcode.NetworkSpawnManager (Netcode for GameObjects): the spawned NetworkObjects of this session.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Unity.Netcode
{
    public class NetworkSpawnManager
    {
        public readonly Dictionary<ulong, NetworkObject> SpawnedObjects = new Dictionary<ulong, NetworkObject>();

        public readonly HashSet<NetworkObject> SpawnedObjectsList = new HashSet<NetworkObject>();

        private readonly NetworkManager m_NetworkManager;
        private ulong m_NextNetworkObjectId = 1;

        internal NetworkSpawnManager(NetworkManager networkManager)
        {
            m_NetworkManager = networkManager;
        }

        public NetworkObject GetPlayerNetworkObject(ulong clientId) =>
            SpawnedObjectsList.FirstOrDefault(o => o.IsPlayerObject && o.OwnerClientId == clientId);

        public NetworkObject GetLocalPlayerObject() => GetPlayerNetworkObject(m_NetworkManager.LocalClientId);

        public List<NetworkObject> GetClientOwnedObjects(ulong clientId) => SpawnedObjectsList.Where(o => o.OwnerClientId == clientId).ToList();

        /// <summary>
        /// Spawns the NetworkObjects placed in the loaded scenes when the server starts, or in one scene when the server
        /// has loaded it (the host builds its scenes in code, so every object present then counts as placed in the scene).
        /// </summary>
        internal void SpawnSceneObjects(Scene? onlyScene = null)
        {
            var sceneObjects = Object.FindObjectsByType<NetworkObject>(FindObjectsSortMode.None);
            foreach (var networkObject in sceneObjects)
            {
                if (networkObject == null || networkObject.IsSpawned)
                    continue;
                if (onlyScene.HasValue && networkObject.gameObject.scene != onlyScene.Value)
                    continue;
                Spawn(networkObject, NetworkManager.ServerClientId, false, true, true);
            }
        }

        internal void SpawnPlayerObject(ulong clientId, uint? prefabHash, Vector3? position, Quaternion? rotation)
        {
            var prefab = prefabHash.HasValue ? m_NetworkManager.NetworkConfig.Prefabs.Find(prefabHash.Value) : null;
            if (prefab == null)
                prefab = m_NetworkManager.NetworkConfig.PlayerPrefab;
            if (prefab == null)
            {
                Debug.LogWarning($"[Netcode] No player prefab found (hash {prefabHash}); client {clientId} gets no player object.");
                return;
            }
            var instance = Object.Instantiate(prefab, position ?? Vector3.zero, rotation ?? Quaternion.identity);
            var networkObject = instance.GetComponent<NetworkObject>();
            if (networkObject == null)
            {
                Debug.LogError($"[Netcode] The player prefab {prefab.name} has no {nameof(NetworkObject)}.");
                return;
            }
            Spawn(networkObject, clientId, true, false, false);
        }

        internal void Spawn(NetworkObject networkObject, ulong ownerClientId, bool playerObject, bool destroyWithScene, bool sceneObject)
        {
            if (networkObject.IsSpawned)
                throw new SpawnStateException("Object is already spawned");
            networkObject.ResetChildBehaviours();
            networkObject.NetworkObjectId = m_NextNetworkObjectId++;
            networkObject.OwnerClientId = ownerClientId;
            networkObject.IsPlayerObject = playerObject;
            networkObject.IsSceneObject = sceneObject;
            networkObject.DestroyWithScene = destroyWithScene;
            networkObject.IsSpawned = true;
            SpawnedObjects[networkObject.NetworkObjectId] = networkObject;
            SpawnedObjectsList.Add(networkObject);
            if (playerObject && m_NetworkManager.ConnectedClients.TryGetValue(ownerClientId, out var client))
                client.PlayerObject = networkObject;

            var behaviours = networkObject.ChildNetworkBehaviours.ToList();
            foreach (var behaviour in behaviours)
                behaviour.InternalOnNetworkPreSpawn(m_NetworkManager);
            foreach (var behaviour in behaviours)
                behaviour.InternalOnNetworkSpawn();
            foreach (var behaviour in behaviours)
                behaviour.InternalOnNetworkPostSpawn();
        }

        internal void Despawn(NetworkObject networkObject, bool destroy)
        {
            if (!networkObject.IsSpawned)
                return;
            DespawnInternal(networkObject);
            if (destroy && networkObject != null)
                Object.Destroy(networkObject.gameObject);
        }

        // As Netcode does: OnNetworkDespawn runs while the object still counts as spawned; it is marked despawned after.
        private void DespawnInternal(NetworkObject networkObject)
        {
            SpawnedObjects.Remove(networkObject.NetworkObjectId);
            SpawnedObjectsList.Remove(networkObject);
            foreach (var client in m_NetworkManager.ConnectedClients.Values)
                if (client.PlayerObject == networkObject)
                    client.PlayerObject = null;
            foreach (var behaviour in networkObject.ChildNetworkBehaviours.ToList())
            {
                if (behaviour == null)
                    continue;
                try
                {
                    behaviour.InternalOnNetworkDespawn();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            networkObject.IsSpawned = false;
        }

        /// <summary>A spawned object was destroyed without being despawned first.</summary>
        internal void OnNetworkObjectDestroyed(NetworkObject networkObject)
        {
            if (networkObject.IsSpawned)
                DespawnInternal(networkObject);
        }

        internal void ChangeOwnership(NetworkObject networkObject, ulong newOwnerClientId)
        {
            var previous = networkObject.OwnerClientId;
            if (previous == newOwnerClientId)
                return;
            var local = m_NetworkManager.LocalClientId;
            var behaviours = networkObject.ChildNetworkBehaviours.ToList();
            if (previous == local)
                foreach (var behaviour in behaviours)
                    behaviour.OnLostOwnership();
            networkObject.OwnerClientId = newOwnerClientId;
            if (newOwnerClientId == local)
                foreach (var behaviour in behaviours)
                    behaviour.OnGainedOwnership();
            foreach (var behaviour in behaviours)
                behaviour.InternalOnOwnershipChanged(previous, newOwnerClientId);
        }

        internal void DespawnOwnedBy(ulong clientId)
        {
            foreach (var networkObject in SpawnedObjectsList.Where(o => o.OwnerClientId == clientId).ToList())
            {
                if (networkObject.DontDestroyWithOwner && !networkObject.IsPlayerObject)
                    ChangeOwnership(networkObject, NetworkManager.ServerClientId);
                else
                    Despawn(networkObject, true);
            }
        }

        internal void DespawnInScene(Scene scene)
        {
            foreach (var networkObject in SpawnedObjectsList.Where(o => o != null && o.gameObject.scene == scene).ToList())
                Despawn(networkObject, networkObject.IsSceneObject != true);
        }

        /// <summary>On shutdown every object is despawned; the ones spawned at run time are destroyed, scene objects stay.</summary>
        internal void DespawnAll()
        {
            foreach (var networkObject in SpawnedObjectsList.ToList())
            {
                if (networkObject == null)
                    continue;
                Despawn(networkObject, networkObject.IsSceneObject != true);
            }
            SpawnedObjects.Clear();
            SpawnedObjectsList.Clear();
        }
    }
}
