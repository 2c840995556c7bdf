// Stand-in for Unity's UnityEngine.ImageEffectOpaque (core module): rendering hint, metadata only.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class ImageEffectOpaque : Attribute
    {
    }
}
