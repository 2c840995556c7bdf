/*
 * Snapshots a Transform's local position, rotation, scale and active flag into a serializable
 * value and writes them back later. The constructor or the implicit conversion from Transform
 * takes the snapshot. Apply restores all four values. ResetOriginalLocalPositionAndRotation
 * restores only position and rotation. SetTransformOnly copies the three transform values onto any
 * other Transform.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalriNia.VeldeLin.Definitions.Transforms
{
    [Serializable]
    public struct TransformInfo : IEquatable<TransformInfo>
    {
        /// <summary>
        /// This field is not serialized, so a deserialized copy has no Transform until one is
        /// assigned; Apply and ResetOriginalLocalPositionAndRotation need it set.
        /// </summary>
        [NonSerialized]
        public Transform Transform;
        public Vector3 LocalPosition;
        public Quaternion LocalRotation;
        public Vector3 LocalScale;
        /// <summary>
        /// Lets data saved under the old field name Active load into IsActive.
        /// </summary>
        [FormerlySerializedAs("Active")] public bool IsActive;

        public TransformInfo(Transform transform)
        {
            Transform = transform;
            LocalPosition = transform.localPosition;
            LocalRotation = transform.localRotation;
            LocalScale = transform.localScale;
            // activeSelf records the object's own flag, not whether a parent has deactivated it.
            IsActive = transform.gameObject.activeSelf;
        }

        public void ResetOriginalLocalPositionAndRotation()
        { 
            Transform.localPosition = LocalPosition;        
            Transform.localRotation = LocalRotation;       
        }

        public static implicit operator TransformInfo(Transform transform)
        {
            return new TransformInfo(transform);
        }

        public void Apply()
        {
            Transform.localPosition = LocalPosition;
            Transform.localRotation = LocalRotation;
            Transform.localScale = LocalScale;
            Transform.gameObject.SetActive(IsActive);
        }

        /// <summary>
        /// Leaves the target's active state and the captured Transform untouched.
        /// </summary>
        public void SetTransformOnly(Transform transform)
        {
            transform.localPosition = LocalPosition;
            transform.localRotation = LocalRotation;
            transform.localScale =    LocalScale;
        }

        public bool Equals(TransformInfo other)
        {
            // Vector3 and Quaternion Equals compare components exactly, so snapshots that differ
            // only by float rounding are unequal.
            return Transform == other.Transform && LocalPosition.Equals(other.LocalPosition) && LocalRotation.Equals(other.LocalRotation) && LocalScale.Equals(other.LocalScale) && IsActive == other.IsActive;
        }

        public override bool Equals(object obj)
        {
            return obj is TransformInfo other && Equals(other);
        }

        public override int GetHashCode()
        {
            // Each field is mixed in by multiplying by 397 and xoring; unchecked lets the product
            // wrap instead of throwing on overflow.
            unchecked
            {
                var hashCode = (Transform != null ? Transform.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ LocalPosition.GetHashCode();
                hashCode = (hashCode * 397) ^ LocalRotation.GetHashCode();
                hashCode = (hashCode * 397) ^ LocalScale.GetHashCode();
                hashCode = (hashCode * 397) ^ IsActive.GetHashCode();
                return hashCode;
            }
        }
    }
}
