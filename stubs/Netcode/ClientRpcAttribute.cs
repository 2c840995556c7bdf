// Stand-in for Unity.Netcode.ClientRpcAttribute (Netcode for GameObjects): marks a server-to-clients RPC: the server's call runs on the clients it names (all by default).
using System;

namespace Unity.Netcode
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : RpcAttribute
    {
        public ClientRpcAttribute() : base(SendTo.ClientsAndHost)
        {
        }
    }
}
