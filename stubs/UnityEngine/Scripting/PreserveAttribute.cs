// Stand-in for Unity's UnityEngine.Scripting.PreserveAttribute (core module): code-stripping hint, metadata only.
using System;

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public class PreserveAttribute : Attribute
    {
    }
}
