// Stand-in for Unity.Netcode.NetworkClient (Netcode for GameObjects): a connected client and the objects it owns.
using System.Collections.Generic;
using System.Linq;

namespace Unity.Netcode
{
    public class NetworkClient
    {
        public ulong ClientId;

        public NetworkObject PlayerObject;

        public bool IsConnected { get; internal set; }

        public bool IsApproved { get; internal set; }

        internal NetworkManager NetworkManager;

        public List<NetworkObject> OwnedObjects =>
            NetworkManager == null ? new List<NetworkObject>() : NetworkManager.SpawnManager.SpawnedObjectsList.Where(o => o.OwnerClientId == ClientId).ToList();
    }
}
