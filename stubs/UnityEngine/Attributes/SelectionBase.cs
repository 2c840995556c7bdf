// Stand-in for Unity's UnityEngine.SelectionBase (core module): editor selection hint, metadata only.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class SelectionBase : Attribute
    {
    }
}
