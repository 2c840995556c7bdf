// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.Extensions transform helpers (model tracking SDK): rotation from world into a
// transform's local space.
using UnityEngine;

namespace Visometry.VisionLib.SDK.Core.Extensions
{
    public static class TransformExtensions
    {
        public static Quaternion InverseTransformRotation(this Transform transform, Quaternion worldRotation)
        {
            return Quaternion.Inverse(transform.rotation) * worldRotation;
        }
    }
}
