// Stand-in for Unity's UnityEngine.SerializeReference (core module): marks a field serialized by reference.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public sealed class SerializeReference : Attribute
    {
    }
}
