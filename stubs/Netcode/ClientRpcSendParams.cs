// Stand-in for Unity.Netcode.ClientRpcSendParams (Netcode for GameObjects): the clients a ClientRpc is meant for.
using System.Collections.Generic;
using Unity.Collections;

namespace Unity.Netcode
{
    public struct ClientRpcSendParams
    {
        public IReadOnlyList<ulong> TargetClientIds;
        public NativeArray<ulong>? TargetClientIdsNativeArray;
    }
}
