// Stand-in for Unity.Netcode.NetworkSpawnManager (Netcode for GameObjects): the spawned NetworkObjects of this session.
// The server numbers them and tells its clients of every spawn (a prefab instance by its prefab hash, an in-scene object by
// its scene hash, with owner, parent, transform and the values of its network variables), despawn, ownership and parent
// change, and sends the variables' changes at the end of each frame; a client mirrors that (and sends back the changes of
// the owner-writable variables of what it owns).
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;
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
            var prefab = prefabHash.HasValue ? FindPrefab(prefabHash.Value) : null;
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

        /// <summary>
        /// The network prefab with this hash: from the NetworkManager's prefab list, else any prefab with a NetworkObject that
        /// is loaded (Unity's editor keeps every such prefab of the project in its default network prefab list).
        /// </summary>
        private GameObject FindPrefab(uint prefabHash) =>
            m_NetworkManager.NetworkConfig.Prefabs.Find(prefabHash) ??
            Object.LiveObjects().OfType<NetworkObject>().FirstOrDefault(o => o.gameObject.IsPrefabAsset && o.transform.parent == null && o.PrefabIdHash == prefabHash)?.gameObject;

        internal void Spawn(NetworkObject networkObject, ulong ownerClientId, bool playerObject, bool destroyWithScene, bool sceneObject, ulong? networkObjectId = null)
        {
            if (networkObject.IsSpawned)
                throw new SpawnStateException("Object is already spawned");
            networkObject.ResetChildBehaviours();
            // Ids here only count up from 1 and are never given out again, unlike Netcode, which
            // by default (RecycleNetworkIds) reuses the id of a despawned object after a delay.
            networkObject.NetworkObjectId = networkObjectId ?? m_NextNetworkObjectId++;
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

            // The clients get the object as it is after its spawn callbacks (with what they set), so nothing of it is left to send.
            if (!m_NetworkManager.IsServer || !networkObject.IsSpawned || m_NetworkManager.Observers.Count == 0)
                return;
            foreach (var observer in m_NetworkManager.Observers)
                m_NetworkManager.Send(observer, NetworkManager.MessageType.Spawn, w => WriteObject(w, networkObject, observer));
            foreach (var behaviour in behaviours)
                foreach (var variable in behaviour.Variables)
                    variable.ResetDirty();
        }

        internal void Despawn(NetworkObject networkObject, bool destroy)
        {
            // An object that is not spawned is skipped silently here, where Netcode's despawn
            // throws a SpawnStateException for it.
            if (!networkObject.IsSpawned || !SpawnedObjectsList.Contains(networkObject))
                return;
            if (m_NetworkManager.IsServer)
                m_NetworkManager.SendToObservers(NetworkManager.MessageType.Despawn, w =>
                {
                    w.WriteRaw(networkObject.NetworkObjectId);
                    w.WriteRaw(destroy);
                });
            DespawnInternal(networkObject);
            if (destroy && networkObject != null)
                Object.Destroy(networkObject.gameObject);
        }

        // As Netcode does: OnNetworkDespawn runs while the object still counts as spawned; it is marked despawned after.
        private void DespawnInternal(NetworkObject networkObject)
        {
            SpawnedObjects.Remove(networkObject.NetworkObjectId);
            if (!SpawnedObjectsList.Remove(networkObject))
                return;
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

        /// <summary>A spawned object was destroyed without being despawned first (the server's clients lose it too).</summary>
        internal void OnNetworkObjectDestroyed(NetworkObject networkObject)
        {
            if (networkObject.IsSpawned)
                Despawn(networkObject, false);
        }

        /// <summary>
        /// Nothing here checks that the object is spawned, where Netcode's ownership change throws
        /// a SpawnStateException for an object that is not spawned.
        /// </summary>
        internal void ChangeOwnership(NetworkObject networkObject, ulong newOwnerClientId)
        {
            var previous = networkObject.OwnerClientId;
            if (previous == newOwnerClientId)
                return;
            if (m_NetworkManager.IsServer)
                m_NetworkManager.SendToObservers(NetworkManager.MessageType.ChangeOwner, w =>
                {
                    w.WriteRaw(networkObject.NetworkObjectId);
                    w.WriteRaw(newOwnerClientId);
                });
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
                DespawnInternal(networkObject);
                if (networkObject.IsSceneObject != true)
                    Object.Destroy(networkObject.gameObject);
            }
            SpawnedObjects.Clear();
            SpawnedObjectsList.Clear();
        }

        // ---- what goes over the wire

        /// <summary>The spawned objects a joining client gets, parents before their children.</summary>
        internal void WriteSynchronize(FastBufferWriter writer, ulong clientId)
        {
            var ordered = new List<NetworkObject>();
            void Add(NetworkObject networkObject)
            {
                if (ordered.Contains(networkObject))
                    return;
                var parent = NetworkParent(networkObject);
                if (parent != null)
                    Add(parent);
                ordered.Add(networkObject);
            }
            foreach (var networkObject in SpawnedObjects.Values.OrderBy(o => o.NetworkObjectId))
                Add(networkObject);
            writer.WriteRaw(ordered.Count);
            foreach (var networkObject in ordered)
                WriteObject(writer, networkObject, clientId);
        }

        internal void ReadSynchronize(FastBufferReader reader)
        {
            var count = reader.ReadRaw<int>();
            for (var i = 0; i < count; i++)
                ReadSpawn(reader);
        }

        private static NetworkObject NetworkParent(NetworkObject networkObject)
        {
            var parent = networkObject.transform.parent != null ? networkObject.transform.parent.GetComponent<NetworkObject>() : null;
            return parent != null && parent.IsSpawned ? parent : null;
        }

        private void WriteObject(FastBufferWriter writer, NetworkObject networkObject, ulong clientId)
        {
            var sceneObject = networkObject.IsSceneObject == true;
            writer.WriteRaw(networkObject.NetworkObjectId);
            writer.WriteRaw(networkObject.OwnerClientId);
            writer.WriteRaw(sceneObject);
            writer.WriteRaw(sceneObject ? networkObject.SceneObjectHash : networkObject.PrefabIdHash);
            writer.WriteRaw(networkObject.IsPlayerObject);
            writer.WriteRaw(networkObject.DestroyWithScene);
            WriteParentAndTransform(writer, networkObject);
            var behaviours = networkObject.ChildNetworkBehaviours;
            writer.WriteRaw((ushort)behaviours.Count);
            foreach (var behaviour in behaviours)
            {
                behaviour.InitializeVariables();
                writer.WriteRaw((ushort)behaviour.Variables.Count);
                foreach (var variable in behaviour.Variables)
                {
                    if (!variable.CanClientRead(clientId))
                    {
                        writer.WriteRaw(-1);
                        continue;
                    }
                    writer.WriteBlob(Serialize(variable, variable.WriteField));
                }
            }
        }

        /// <summary>The parent's id (0: none with a NetworkObject) and the transform, local under such a parent, else in the world.</summary>
        private static void WriteParentAndTransform(FastBufferWriter writer, NetworkObject networkObject)
        {
            var parent = NetworkParent(networkObject);
            var t = networkObject.transform;
            writer.WriteRaw(parent != null ? parent.NetworkObjectId : 0UL);
            writer.WriteRaw(parent != null ? t.localPosition : t.position);
            writer.WriteRaw(parent != null ? t.localRotation : t.rotation);
            writer.WriteRaw(t.localScale);
        }

        private void ReadParentAndTransform(FastBufferReader reader, NetworkObject networkObject)
        {
            var parentId = reader.ReadRaw<ulong>();
            var position = reader.ReadRaw<Vector3>();
            var rotation = reader.ReadRaw<Quaternion>();
            var scale = reader.ReadRaw<Vector3>();
            if (networkObject == null)
                return;
            var t = networkObject.transform;
            if (parentId != 0 && SpawnedObjects.TryGetValue(parentId, out var parent))
            {
                t.SetParent(parent.transform, false);
                t.localPosition = position;
                t.localRotation = rotation;
            }
            else
            {
                if (networkObject.IsSceneObject != true && NetworkParent(networkObject) != null)
                    t.SetParent(null, false);
                t.position = position;
                t.rotation = rotation;
            }
            t.localScale = scale;
        }

        private static byte[] Serialize(NetworkVariableBase variable, Action<FastBufferWriter> write)
        {
            var writer = new FastBufferWriter(64, Allocator.Temp, int.MaxValue);
            try
            {
                write(writer);
                return writer.ToArray();
            }
            catch (Exception e)
            {
                Debug.LogError($"[Netcode] Network variable {variable.Name} of {variable.GetBehaviour()?.GetType().Name} could not be written: {e.Message}");
                return new byte[0];
            }
            finally
            {
                writer.Dispose();
            }
        }

        /// <summary>A client makes the object the server spawned (its prefab's instance, or the scene object with the same path),
        /// gives it the server's values and spawns it under the server's id.</summary>
        internal void ReadSpawn(FastBufferReader reader)
        {
            var networkObjectId = reader.ReadRaw<ulong>();
            var owner = reader.ReadRaw<ulong>();
            var sceneObject = reader.ReadRaw<bool>();
            var hash = reader.ReadRaw<uint>();
            var playerObject = reader.ReadRaw<bool>();
            var destroyWithScene = reader.ReadRaw<bool>();
            NetworkObject networkObject = null;
            if (!SpawnedObjects.ContainsKey(networkObjectId))
            {
                if (sceneObject)
                    networkObject = Object.FindObjectsByType<NetworkObject>(FindObjectsSortMode.None).FirstOrDefault(o => !o.IsSpawned && o.SceneObjectHash == hash);
                else if (FindPrefab(hash) is GameObject prefab)
                    networkObject = Object.Instantiate(prefab).GetComponent<NetworkObject>();
                if (networkObject == null)
                    Debug.LogError($"[Netcode] The server spawned {(sceneObject ? "an in-scene object" : "a prefab")} with hash {hash} (network id {networkObjectId}) that this client does not have.");
            }
            ReadParentAndTransform(reader, networkObject);
            var behaviourCount = reader.ReadRaw<ushort>();
            var behaviours = networkObject != null ? networkObject.ChildNetworkBehaviours : new List<NetworkBehaviour>();
            for (var b = 0; b < behaviourCount; b++)
            {
                var behaviour = b < behaviours.Count ? behaviours[b] : null;
                behaviour?.InitializeVariables();
                var variableCount = reader.ReadRaw<ushort>();
                for (var v = 0; v < variableCount; v++)
                {
                    var length = reader.ReadRaw<int>();
                    if (length < 0)
                        continue;
                    var bytes = new byte[length];
                    reader.ReadBytesSafe(ref bytes, length);
                    if (behaviour == null || v >= behaviour.Variables.Count || length == 0)
                        continue;
                    using var field = new FastBufferReader(bytes, Allocator.Temp);
                    behaviour.Variables[v].ReadField(field);
                }
            }
            if (networkObject != null)
                Spawn(networkObject, owner, playerObject, destroyWithScene, sceneObject, networkObjectId);
        }

        internal void ReadDespawn(FastBufferReader reader)
        {
            var networkObjectId = reader.ReadRaw<ulong>();
            var destroy = reader.ReadRaw<bool>();
            if (SpawnedObjects.TryGetValue(networkObjectId, out var networkObject))
                Despawn(networkObject, destroy || networkObject.IsSceneObject != true);
        }

        internal void ReadOwner(FastBufferReader reader)
        {
            var networkObjectId = reader.ReadRaw<ulong>();
            var owner = reader.ReadRaw<ulong>();
            if (SpawnedObjects.TryGetValue(networkObjectId, out var networkObject))
                ChangeOwnership(networkObject, owner);
        }

        internal void SendParent(NetworkObject networkObject)
        {
            if (m_NetworkManager.IsServer)
                m_NetworkManager.SendToObservers(NetworkManager.MessageType.Parent, w =>
                {
                    w.WriteRaw(networkObject.NetworkObjectId);
                    WriteParentAndTransform(w, networkObject);
                });
        }

        internal void ReadParent(FastBufferReader reader)
        {
            SpawnedObjects.TryGetValue(reader.ReadRaw<ulong>(), out var networkObject);
            ReadParentAndTransform(reader, networkObject);
            if (networkObject == null)
                return;
            var parent = NetworkParent(networkObject);
            foreach (var behaviour in networkObject.ChildNetworkBehaviours)
                behaviour.OnNetworkObjectParentChanged(parent);
        }

        /// <summary>
        /// The changed variables of every spawned object: the server sends them to each client that may read them (an
        /// owner-writable one not back to its owner); a client sends those it owns and may write. Then they count as sent.
        /// </summary>
        internal void SendDirtyVariables()
        {
            var server = m_NetworkManager.IsServer;
            foreach (var networkObject in SpawnedObjects.Values.OrderBy(o => o.NetworkObjectId).ToList())
            {
                var changes = new List<(ushort behaviour, ushort index, NetworkVariableBase variable)>();
                var behaviours = networkObject.ChildNetworkBehaviours;
                for (var b = 0; b < behaviours.Count; b++)
                {
                    var variables = behaviours[b].Variables;
                    for (var v = 0; v < variables.Count; v++)
                        if (variables[v].IsDirty() && (server || variables[v].WritePerm == NetworkVariableWritePermission.Owner && networkObject.IsOwner))
                            changes.Add(((ushort)b, (ushort)v, variables[v]));
                }
                if (changes.Count == 0)
                    continue;
                var deltas = m_NetworkManager.HasRemotePeers ? changes.Select(c => Serialize(c.variable, c.variable.WriteDelta)).ToList() : null;
                if (server)
                {
                    foreach (var observer in m_NetworkManager.Observers)
                    {
                        var forClient = Enumerable.Range(0, changes.Count)
                            .Where(i => changes[i].variable.CanClientRead(observer) &&
                                        !(changes[i].variable.WritePerm == NetworkVariableWritePermission.Owner && networkObject.OwnerClientId == observer))
                            .ToList();
                        if (forClient.Count > 0)
                            m_NetworkManager.Send(observer, NetworkManager.MessageType.Variables, w => WriteVariables(w, networkObject, changes, deltas, forClient));
                    }
                }
                else if (deltas != null)
                    m_NetworkManager.Send(NetworkManager.ServerClientId, NetworkManager.MessageType.Variables,
                        w => WriteVariables(w, networkObject, changes, deltas, Enumerable.Range(0, changes.Count).ToList()));
                foreach (var change in changes)
                    change.variable.ResetDirty();
            }
        }

        private static void WriteVariables(FastBufferWriter writer, NetworkObject networkObject, List<(ushort behaviour, ushort index, NetworkVariableBase variable)> changes,
            List<byte[]> deltas, List<int> which)
        {
            writer.WriteRaw(networkObject.NetworkObjectId);
            writer.WriteRaw((ushort)which.Count);
            foreach (var i in which)
            {
                writer.WriteRaw(changes[i].behaviour);
                writer.WriteRaw(changes[i].index);
                writer.WriteBlob(deltas[i]);
            }
        }

        /// <summary>Applies the variable changes a peer sent (on the server only from a client allowed to write them).</summary>
        internal void ReadVariables(FastBufferReader reader, ulong sender)
        {
            var server = m_NetworkManager.IsServer;
            SpawnedObjects.TryGetValue(reader.ReadRaw<ulong>(), out var networkObject);
            var count = reader.ReadRaw<ushort>();
            for (var i = 0; i < count; i++)
            {
                var b = reader.ReadRaw<ushort>();
                var v = reader.ReadRaw<ushort>();
                var delta = reader.ReadBlob();
                if (networkObject == null || b >= networkObject.ChildNetworkBehaviours.Count)
                    continue;
                var variables = networkObject.ChildNetworkBehaviours[b].Variables;
                if (v >= variables.Count || delta.Length == 0 || server && !variables[v].CanClientWrite(sender))
                    continue;
                using var deltaReader = new FastBufferReader(delta, Allocator.Temp);
                variables[v].ReadDelta(deltaReader, server);
            }
        }
    }
}
