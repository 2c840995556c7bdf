// Stand-in for Unity's UnityEngine.NonReorderableAttribute (core module): inspector hint, metadata only.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class NonReorderableAttribute : PropertyAttribute
    {
    }
}
