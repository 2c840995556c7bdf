// Stand-in for Unity's UnityEngine.GradientUsageAttribute (core module): inspector hint, metadata only.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public sealed class GradientUsageAttribute : Attribute
    {
        public readonly bool hdr;
        public GradientUsageAttribute(bool hdr) { this.hdr = hdr; }
    }
}
