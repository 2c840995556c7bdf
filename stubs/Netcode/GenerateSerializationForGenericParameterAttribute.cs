// Stand-in for Unity.Netcode.GenerateSerializationForGenericParameterAttribute (Netcode for GameObjects): tells the code
// generator which generic parameter needs NetworkVariable serialization; types without generated code are handled at run time.
using System;

namespace Unity.Netcode
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method, AllowMultiple = true)]
    public class GenerateSerializationForGenericParameterAttribute : Attribute
    {
        internal int ParameterIndex;

        public GenerateSerializationForGenericParameterAttribute(int parameterIndex)
        {
            ParameterIndex = parameterIndex;
        }
    }
}
