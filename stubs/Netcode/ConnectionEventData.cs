// Stand-in for Unity.Netcode.ConnectionEventData (Netcode for GameObjects): one connection event.
using Unity.Collections;

namespace Unity.Netcode
{
    public struct ConnectionEventData
    {
        public ConnectionEvent EventType;
        public ulong ClientId;
        public NativeArray<ulong> PeerClientIds;
    }
}
