// Stand-in for Unity.Netcode.RpcAttribute (Netcode for GameObjects): marks an RPC (the build's rewrite, stubs/Netcode/CodeGen, sends its calls to the peers it targets).
using System;

namespace Unity.Netcode
{
    [AttributeUsage(AttributeTargets.Method)]
    public class RpcAttribute : Attribute
    {
        public RpcDelivery Delivery = RpcDelivery.Reliable;
        public bool RequireOwnership;
        public bool DeferLocal;
        public bool AllowTargetOverride;

        public RpcAttribute(SendTo target)
        {
            Target = target;
        }

        protected RpcAttribute()
        {
        }

        public SendTo Target { get; }
    }
}
