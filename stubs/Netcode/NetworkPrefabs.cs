// Stand-in for Unity.Netcode.NetworkPrefabs (Netcode for GameObjects): the prefabs that may be spawned over the network.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Netcode
{
    [Serializable]
    public class NetworkPrefabs
    {
        public List<NetworkPrefab> Prefabs { get; } = new List<NetworkPrefab>();

        public void Add(NetworkPrefab networkPrefab) => Prefabs.Add(networkPrefab);

        public bool Contains(GameObject prefab) => Prefabs.Exists(p => p.Prefab == prefab);

        /// <summary>The prefab whose NetworkObject has the given hash, or null.</summary>
        internal GameObject Find(uint prefabHash)
        {
            foreach (var p in Prefabs)
            {
                if (p.Prefab == null)
                    continue;
                var networkObject = p.Prefab.GetComponent<NetworkObject>();
                if (networkObject != null && networkObject.PrefabIdHash == prefabHash)
                    return p.Prefab;
            }
            return null;
        }
    }
}
