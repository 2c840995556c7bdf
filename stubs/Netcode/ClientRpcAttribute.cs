// Stand-in for Unity.Netcode.ClientRpcAttribute (Netcode for GameObjects): marks a server-to-clients RPC; the call runs the method locally.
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
