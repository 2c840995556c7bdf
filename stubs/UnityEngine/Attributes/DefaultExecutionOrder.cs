// Stand-in for Unity's UnityEngine.DefaultExecutionOrder (core module): the frame loop sorts Update/LateUpdate/FixedUpdate/Start by this order.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public int order { get; }
        public DefaultExecutionOrder(int order) { this.order = order; }
    }
}
