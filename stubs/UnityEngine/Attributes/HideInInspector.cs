// Stand-in for Unity's UnityEngine.HideInInspector (core module): inspector hint, kept as metadata only.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class HideInInspector : Attribute
    {
    }
}
