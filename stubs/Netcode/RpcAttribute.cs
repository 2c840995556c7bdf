// Stand-in for Unity.Netcode.RpcAttribute (Netcode for GameObjects): marks an RPC; without the IL post-processor a call runs the method at once, as local delivery would.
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
