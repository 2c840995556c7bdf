// Stand-in for Odin Serializer's Sirenix.Serialization.OdinSerializeAttribute: the member is serialized by Odin (even when marked NonSerialized for Unity).
using System;

namespace Sirenix.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class OdinSerializeAttribute : Attribute
    {
    }
}
