// Stand-in for Unity.Collections.NativeDisableParallelForRestrictionAttribute (Unity engine / com.unity.collections): job-safety marker attribute; jobs run inline here.
using System;

namespace Unity.Collections
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NativeDisableParallelForRestrictionAttribute : Attribute
    {
    }
}
