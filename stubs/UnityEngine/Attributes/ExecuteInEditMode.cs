// Stand-in for Unity's UnityEngine.ExecuteInEditMode (core module): run in edit mode too; metadata only in the stand-in.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
