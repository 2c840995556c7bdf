using System;
using System.Collections.Generic;
using _Absorber.Core.ObjectPool.Abstract;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Core.Network
{
    /// <summary>
    /// Keeps inactive instances of networked prefabs for reuse, so often spawned objects (locatable
    /// skeletons, message handlers, feature collections, image hooks) are not instantiated anew
    /// each time. Only prefabs listed in the scene's pool are pooled; callers instantiate the rest.
    /// </summary>
    public class NetworkObjectPool : MonoBehaviour
    {
        [Serializable]
        public struct PoolConfigObject
        {
            public GameObject Prefab;
            public int PrewarmCount;
        }

        public static NetworkObjectPool Singleton { get; private set; }

        [SerializeField] private List<PoolConfigObject> pooledPrefabsList = new();

        private readonly Dictionary<GameObject, Queue<NetworkObject>> _pooledObjects = new();

        private void Awake()
        {
            if (Singleton != null && Singleton != this)
            {
                Destroy(gameObject);
                return;
            }

            Singleton = this;
            foreach (var config in pooledPrefabsList)
                RegisterPrefab(config.Prefab, config.PrewarmCount);
        }

        private void OnDestroy()
        {
            if (Singleton == this) Singleton = null;
        }

        /// <summary>
        /// Adds a prefab to the pool with the given number of inactive instances made up front.
        /// The prefab needs a NetworkObject at its root.
        /// </summary>
        public void RegisterPrefab(GameObject prefab, int prewarmCount = 0)
        {
            if (prefab == null || _pooledObjects.ContainsKey(prefab)) return;

            var queue = new Queue<NetworkObject>();
            _pooledObjects[prefab] = queue;
            for (var i = 0; i < prewarmCount; i++)
            {
                var instance = CreateInstance(prefab);
                if (instance == null) break;
                instance.gameObject.SetActive(false);
                queue.Enqueue(instance);
            }
        }

        public bool IsPrefabPooled(GameObject prefab) => prefab != null && _pooledObjects.ContainsKey(prefab);

        public NetworkObject GetNetworkObject(GameObject prefab) =>
            GetNetworkObject(prefab, Vector3.zero, Quaternion.identity);

        /// <summary>
        /// Hands out an inactive pooled instance, or a new one when the queue is empty, placed at
        /// the given pose and active. Returns null for a prefab without a NetworkObject.
        /// </summary>
        public NetworkObject GetNetworkObject(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            if (prefab == null) return null;
            if (!_pooledObjects.TryGetValue(prefab, out var queue))
            {
                queue = new Queue<NetworkObject>();
                _pooledObjects[prefab] = queue;
            }

            NetworkObject networkObject = null;
            while (queue.Count > 0 && networkObject == null)
                networkObject = queue.Dequeue();
            if (networkObject == null)
                networkObject = CreateInstance(prefab);
            if (networkObject == null) return null;

            var objectTransform = networkObject.transform;
            objectTransform.SetPositionAndRotation(position, rotation);
            networkObject.gameObject.SetActive(true);
            return networkObject;
        }

        /// <summary>
        /// Like GetNetworkObject; the instance is despawned and put back into the pool when the
        /// owner is killed.
        /// </summary>
        public NetworkObject GetNetworkObjectWithDespawnOnKill(IKillable owner, GameObject prefab)
        {
            var networkObject = GetNetworkObject(prefab);
            if (networkObject == null || owner == null) return networkObject;

            void OnOwnerKilled(IKillable killed)
            {
                killed.OnKill -= OnOwnerKilled;
                if (networkObject == null) return;
                if (networkObject.IsSpawned) networkObject.Despawn(false);
                ReturnNetworkObject(networkObject, prefab);
            }

            owner.OnKill += OnOwnerKilled;
            return networkObject;
        }

        /// <summary>
        /// Puts an instance back, inactive, for the next request of its prefab.
        /// </summary>
        public void ReturnNetworkObject(NetworkObject networkObject, GameObject prefab)
        {
            if (networkObject == null || prefab == null) return;
            networkObject.gameObject.SetActive(false);
            if (!_pooledObjects.TryGetValue(prefab, out var queue))
            {
                queue = new Queue<NetworkObject>();
                _pooledObjects[prefab] = queue;
            }

            if (!queue.Contains(networkObject)) queue.Enqueue(networkObject);
        }

        private NetworkObject CreateInstance(GameObject prefab)
        {
            var instance = Instantiate(prefab, transform);
            if (instance.TryGetComponent(out NetworkObject networkObject)) return networkObject;

            Destroy(instance);
            return null;
        }
    }
}
