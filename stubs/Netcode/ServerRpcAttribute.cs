// Stand-in for Unity.Netcode.ServerRpcAttribute (Netcode for GameObjects): marks a client-to-server RPC; the call runs the method locally.
using System;

namespace Unity.Netcode
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : RpcAttribute
    {
        public new bool RequireOwnership = true;

        public ServerRpcAttribute() : base(SendTo.Server)
        {
        }
    }
}
