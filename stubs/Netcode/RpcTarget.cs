// Stand-in for Unity.Netcode.RpcTarget (Netcode for GameObjects): builds targets for universal [Rpc] calls.
using System.Collections.Generic;
using System.Linq;

namespace Unity.Netcode
{
    public class RpcTarget
    {
        public BaseRpcTarget Everyone { get; } = new BaseRpcTarget(SendTo.Everyone);

        public BaseRpcTarget Server { get; } = new BaseRpcTarget(SendTo.Server);

        public BaseRpcTarget ClientsAndHost { get; } = new BaseRpcTarget(SendTo.ClientsAndHost);

        public BaseRpcTarget Me { get; } = new BaseRpcTarget(SendTo.Me);

        public BaseRpcTarget Owner { get; } = new BaseRpcTarget(SendTo.Owner);

        /// <summary>
        /// The use argument is ignored, and each call builds a new target, whereas Netcode reuses
        /// one cached target for RpcTargetUse.Temp.
        /// </summary>
        public BaseRpcTarget Single(ulong clientId, RpcTargetUse use) => new BaseRpcTarget(SendTo.SpecifiedInParams, new[] { clientId });

        public BaseRpcTarget Group(IEnumerable<ulong> clientIds, RpcTargetUse use) => new BaseRpcTarget(SendTo.SpecifiedInParams, clientIds.ToArray());

        public BaseRpcTarget Not(ulong excludedClientId, RpcTargetUse use) => new BaseRpcTarget(SendTo.SpecifiedInParams, new[] { excludedClientId }, true);
    }
}
