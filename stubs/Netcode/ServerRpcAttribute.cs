// Stand-in for Unity.Netcode.ServerRpcAttribute (Netcode for GameObjects): marks a client-to-server RPC: a client's call runs on the server.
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
