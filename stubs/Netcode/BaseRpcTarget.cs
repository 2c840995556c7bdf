// Stand-in for Unity.Netcode.BaseRpcTarget (Netcode for GameObjects): the peers a universal [Rpc] goes to.
using System.Collections.Generic;

namespace Unity.Netcode
{
    public class BaseRpcTarget
    {
        internal BaseRpcTarget(SendTo kind, IReadOnlyList<ulong> clientIds = null, bool exclude = false)
        {
            Kind = kind;
            ClientIds = clientIds;
            Exclude = exclude;
        }

        /// <summary>Which peers, as an [Rpc]'s default target says (SpecifiedInParams: the ids below).</summary>
        internal SendTo Kind { get; }

        /// <summary>The client ids this target names, or leaves out when Exclude is set (null: decided by the NetworkManager at send time).</summary>
        public IReadOnlyList<ulong> ClientIds { get; }

        internal bool Exclude { get; }
    }
}
