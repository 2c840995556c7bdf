// Stand-in for Unity.Collections.GenerateTestsForBurstCompatibilityAttribute (com.unity.collections): marker for Burst test generation.
using System;

namespace Unity.Collections
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor | AttributeTargets.Interface)]
    public sealed class GenerateTestsForBurstCompatibilityAttribute : Attribute
    {
        public Type[] GenericTypeArguments;
        public string RequiredUnityDefine;
    }
}
