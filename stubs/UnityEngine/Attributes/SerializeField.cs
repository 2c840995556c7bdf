// Stand-in for Unity's UnityEngine.SerializeField (core module): marks a private field as serialized; the stand-in's Instantiate and JsonUtility honour it.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class SerializeField : Attribute
    {
    }
}
