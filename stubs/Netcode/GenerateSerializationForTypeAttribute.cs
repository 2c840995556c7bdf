// Stand-in for Unity.Netcode.GenerateSerializationForTypeAttribute (Netcode for GameObjects): tells the code generator to
// emit NetworkVariable serialization for a type; types without generated code are handled at run time.
using System;

namespace Unity.Netcode
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method, AllowMultiple = true)]
    public class GenerateSerializationForTypeAttribute : Attribute
    {
        internal Type Type;

        public GenerateSerializationForTypeAttribute(Type type)
        {
            Type = type;
        }
    }
}
