// Stand-in for Unity.Netcode.BaseRpcTarget (Netcode for GameObjects): a set of client ids an [Rpc] goes to.
using System.Collections.Generic;

namespace Unity.Netcode
{
    public class BaseRpcTarget
    {
        internal BaseRpcTarget(IReadOnlyList<ulong> clientIds)
        {
            ClientIds = clientIds;
        }

        /// <summary>The client ids this target names (null: decided by the NetworkManager at send time).</summary>
        public IReadOnlyList<ulong> ClientIds { get; }
    }
}
