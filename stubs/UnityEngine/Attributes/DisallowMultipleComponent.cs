// Stand-in for Unity's UnityEngine.DisallowMultipleComponent (core module): AddComponent refuses a second component of the type.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }
}
