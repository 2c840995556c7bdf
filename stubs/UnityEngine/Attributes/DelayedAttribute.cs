// Stand-in for Unity's UnityEngine.DelayedAttribute (core module): inspector hint, metadata only.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class DelayedAttribute : PropertyAttribute
    {
    }
}
