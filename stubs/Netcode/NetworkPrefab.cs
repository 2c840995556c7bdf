// Stand-in for Unity.Netcode.NetworkPrefab (Netcode for GameObjects): one network prefab entry.
using System;
using UnityEngine;

namespace Unity.Netcode
{
    [Serializable]
    public class NetworkPrefab
    {
        public GameObject Prefab;
    }
}
