// Stand-in for Unity.Collections.DeallocateOnJobCompletionAttribute (Unity engine / com.unity.collections): job-safety marker attribute; jobs run inline here.
using System;

namespace Unity.Collections
{
    /// <summary>The inline job runner disposes fields marked with this after the job ran, as Unity does on completion.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class DeallocateOnJobCompletionAttribute : Attribute
    {
    }
}
