// Stand-in for Odin Inspector's Sirenix.OdinInspector.PropertyOrderAttribute: inspector ordering; no behaviour at run time.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class PropertyOrderAttribute : Attribute
    {
        public PropertyOrderAttribute(float order = 0)
        {
            Order = order;
        }

        public float Order { get; set; }
    }
}
