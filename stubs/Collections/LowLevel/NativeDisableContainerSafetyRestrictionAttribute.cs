// Stand-in for Unity.Collections.LowLevel.Unsafe.NativeDisableContainerSafetyRestrictionAttribute (Unity engine / com.unity.collections): job-safety marker attribute; jobs run inline here.
using System;

namespace Unity.Collections.LowLevel.Unsafe
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NativeDisableContainerSafetyRestrictionAttribute : Attribute
    {
    }
}
