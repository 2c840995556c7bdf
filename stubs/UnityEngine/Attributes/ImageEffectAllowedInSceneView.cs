// Stand-in for Unity's UnityEngine.ImageEffectAllowedInSceneView (core module): rendering hint, metadata only.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class ImageEffectAllowedInSceneView : Attribute
    {
    }
}
