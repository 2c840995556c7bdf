// Stand-in for Unity.Netcode.NetworkConfig (Netcode for GameObjects): the NetworkManager's settings.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Netcode
{
    [Serializable]
    public class NetworkConfig
    {
        public ushort ProtocolVersion;

        public NetworkTransport NetworkTransport;

        public GameObject PlayerPrefab;

        public NetworkPrefabs Prefabs = new NetworkPrefabs();

        public uint TickRate = 30;

        public int ClientConnectionBufferTimeout = 10;

        public bool ConnectionApproval;

        /// <summary>The payload the local client sends with its connection request.</summary>
        public byte[] ConnectionData = new byte[0];

        public bool EnableTimeResync;

        public int TimeResyncInterval = 30;

        public bool EnsureNetworkVariableLengthSafety;

        public bool EnableSceneManagement = true;

        public bool ForceSamePrefabs = true;

        public bool RecycleNetworkIds = true;

        public float NetworkIdRecycleDelay = 120f;

        public int LoadSceneTimeOut = 120;

        public float SpawnTimeout = 10f;

        public bool EnableNetworkLogs = true;
    }
}
