// Stand-in for Unity's UnityEngine.ExecuteAlways (core module): run in edit mode too; the stand-in is always in play mode, so metadata only.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class ExecuteAlways : Attribute
    {
    }
}
