// Stand-in for Unity's UnityEngine.HideInCallstackAttribute (core module): console call-stack hint, metadata only.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Method)]
    public class HideInCallstackAttribute : Attribute
    {
    }
}
