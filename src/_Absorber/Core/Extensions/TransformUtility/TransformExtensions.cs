/*
 * Captures a transform's local position, rotation and scale into a TransformLocalData value and
 * reapplies them later; the value stores rotation as Euler angles in degrees.
 */
using System;
using UnityEngine;

namespace _Absorber.Core.Extensions.TransformUtility
{
    public static class TransformExtensions
    {
        public static void CopyFrom(this Transform transform, TransformLocalData localData)
        {
            transform.localPosition = localData.LocalPosition;
            transform.localRotation = Quaternion.Euler(localData.LocalRotation);
            transform.localScale = localData.LocalScale;
        }

        public static TransformLocalData GetData(this Transform transform)
        {
            // eulerAngles returns values from 0 to 360, so a rotation set as -90 on X reads back
            // as 270; Quaternion.Euler in CopyFrom still yields the same rotation.
            return new TransformLocalData(transform.localPosition, transform.localRotation.eulerAngles, transform.localScale);
        }
    }

    /// <summary>
    /// A default-constructed value has zero scale, unlike Identity, which has a scale of one.
    /// </summary>
    public readonly record struct TransformLocalData
    {
        private static readonly Lazy<TransformLocalData> IdentityLazy =
            new(() => new TransformLocalData(Vector3.zero, Vector3.zero, Vector3.one));

        public static TransformLocalData Identity => IdentityLazy.Value;

        public TransformLocalData(Vector3 LocalPosition, Vector3 LocalRotation, Vector3 LocalScale)
        {
            this.LocalPosition = LocalPosition;
            this.LocalRotation = LocalRotation;
            this.LocalScale = LocalScale;
        }

        public Vector3 LocalPosition { get; init; }

        public Vector3 LocalRotation { get; init; }

        public Vector3 LocalScale { get; init; }

        public void Deconstruct(out Vector3 LocalPosition, out Vector3 LocalRotation, out Vector3 LocalScale)
        {
            LocalPosition = this.LocalPosition;
            LocalRotation = this.LocalRotation;
            LocalScale = this.LocalScale;
        }

        /// <summary>
        /// A bare position converts with no rotation and unit scale, e.g. (1,2,3) gives position
        /// (1,2,3), rotation (0,0,0) and scale (1,1,1).
        /// </summary>
        public static implicit operator TransformLocalData(Vector3 pos) => new(pos, Vector3.zero, Vector3.one);
    }
}
