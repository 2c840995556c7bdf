// Stand-in for Unity's UnityEngine.SharedBetweenAnimatorsAttribute (core module): animator hint, metadata only.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class SharedBetweenAnimatorsAttribute : Attribute
    {
    }
}
