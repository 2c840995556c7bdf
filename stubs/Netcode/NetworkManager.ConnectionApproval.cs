// Stand-in for the connection-approval types of Unity.Netcode.NetworkManager (Netcode for GameObjects).
using UnityEngine;

namespace Unity.Netcode
{
    public partial class NetworkManager
    {
        public struct ConnectionApprovalRequest
        {
            public byte[] Payload;
            public ulong ClientNetworkId;
        }

        public class ConnectionApprovalResponse
        {
            public bool Approved;
            public bool CreatePlayerObject;
            public uint? PlayerPrefabHash;
            public Vector3? Position;
            public Quaternion? Rotation;
            public bool Pending;
            public string Reason;
        }
    }
}
