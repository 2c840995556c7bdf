// Stand-in for Unity.Collections.ReadOnlyAttribute (Unity engine / com.unity.collections): job-safety marker attribute; jobs run inline here.
using System;

namespace Unity.Collections
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ReadOnlyAttribute : Attribute
    {
    }
}
