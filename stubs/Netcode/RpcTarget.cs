// Stand-in for Unity.Netcode.RpcTarget (Netcode for GameObjects): builds targets for universal [Rpc] calls.
using System.Collections.Generic;
using System.Linq;

namespace Unity.Netcode
{
    public class RpcTarget
    {
        public BaseRpcTarget Everyone { get; } = new BaseRpcTarget(null);

        public BaseRpcTarget Server { get; } = new BaseRpcTarget(new[] { 0UL });

        public BaseRpcTarget ClientsAndHost { get; } = new BaseRpcTarget(null);

        public BaseRpcTarget Me { get; } = new BaseRpcTarget(null);

        public BaseRpcTarget Owner { get; } = new BaseRpcTarget(null);

        public BaseRpcTarget Single(ulong clientId, RpcTargetUse use) => new BaseRpcTarget(new[] { clientId });

        public BaseRpcTarget Group(IEnumerable<ulong> clientIds, RpcTargetUse use) => new BaseRpcTarget(clientIds.ToArray());

        public BaseRpcTarget Not(ulong excludedClientId, RpcTargetUse use) => new BaseRpcTarget(null);
    }
}
