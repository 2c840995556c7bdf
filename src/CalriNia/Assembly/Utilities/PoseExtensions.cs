using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.Assembly.Utilities
{
    /// <summary>
    /// Extension helpers that convert between MixedRealityPose, Matrix4x4 and Transform. Every pose
    /// here is treated as rigid, with a scale of (1,1,1).
    /// </summary>
    public static class PoseExtensions
    {
        #region Pose Structure Extensions

        public static Matrix4x4 GetMatrixFromPose(this MixedRealityPose pose)
        {
            var poseMatrix = Matrix4x4.identity;
            // Scale is fixed to one, so the matrix is a pure rotation plus translation and its
            // inverse is again a valid pose.
            poseMatrix.SetTRS(pose.Position, pose.Rotation, Vector3.one);
            return poseMatrix;
        }

        public static MixedRealityPose GetPoseFromMatrix(this Matrix4x4 matrix4X4)
        {
            // Any scale in the matrix is dropped; only translation and the extracted rotation
            // survive.
            return new MixedRealityPose(matrix4X4.GetPosition(), matrix4X4.rotation);
        }

        public static MixedRealityPose GetPoseFromTransform(this Transform transform, bool ignoreWarning = false)
        {
            // Only localScale is checked, so a scaled parent does not trigger the warning.
            if (!ignoreWarning)
                if (transform.localScale != Vector3.one)
                {
                    Debug.LogWarning(
                        $"The Pose determined from <i>\"{transform.name}\"</i> does not have a Scale of <i>(1,1,1)</i> and might thus be not properly usable with some <b>Matrix4x4</b> Extensions!",
                        transform.gameObject);
                }

            // These are world-space values; scale is discarded.
            return new MixedRealityPose(transform.position, transform.rotation);
        }

        public static MixedRealityPose GetLocalPoseFromTransform(this Transform transform, bool ignoreWarning = false)
        {
            if (!ignoreWarning)
                if (transform.localScale != Vector3.one)
                {
                    Debug.LogWarning(
                        $"The Pose determined from <i>\"{transform.name}\"</i> does not have a Scale of <i>(1,1,1)</i> and might thus be not properly usable with some <b>Matrix4x4</b> Extensions!",
                        transform.gameObject);
                }

            // Values are relative to the parent, not world space.
            return new MixedRealityPose(transform.localPosition, transform.localRotation);
        }

        public static Transform ApplyPoseToTransform(this Transform transform, MixedRealityPose pose)
        {
            transform.SetPositionAndRotation(pose.Position, pose.Rotation);
            // The same transform is returned so calls can be chained.
            return transform;
        }

        public static Transform ApplyLocalPoseToTransform(this Transform transform, MixedRealityPose pose)
        {
            transform.SetLocalPositionAndRotation(pose.Position, pose.Rotation);
            return transform;
        }

        #endregion Pose Structure Extensions

        #region Matrix4x4 Structure Extensions

        /// <summary>
        /// Inverts a given Pose.
        /// </summary>
        public static MixedRealityPose Inverse(this MixedRealityPose pose)
        {
            // For a rigid pose the inverse has rotation R⁻¹ and position -(R⁻¹·p). For example, a
            // pose at (1,0,0) with no rotation inverts to (-1,0,0).
            var poseMatrix = Matrix4x4.identity;
            poseMatrix.SetTRS(pose.Position, pose.Rotation, Vector3.one);
            return poseMatrix.inverse.GetPoseFromMatrix();
        }

        /// <summary>
        /// Returns the Pose that describes the offset between the second Pose and the first one. <br/>
        /// <br/>
        /// In other words, the returned Pose is the local transformation that moves the first Pose's Position/Rotation 
        /// onto the second Pose's Position/Rotation in 3D under the Assumption that all scalings are (1,1,1). 
        /// </summary>
        public static MixedRealityPose GetOffsetToPose(this MixedRealityPose poseA, MixedRealityPose poseB)
        {
            // The position difference stays in world axes and is not rotated into poseA's frame,
            // while the rotation is local to poseA. This differs from InverseTransformPose.
            var position = poseB.Position - poseA.Position;
            // With poseA rotated 90° about Y at (1,0,0) and poseB at (1,0,2), the offset position
            // is (0,0,2) in world axes.
            var rotation = Quaternion.Inverse(poseA.Rotation) * poseB.Rotation;

            return new MixedRealityPose(position, rotation);
        }

        /// <summary>
        /// Applies a given Relative Offset <see cref="MixedRealityPose"/> to this <see cref="MixedRealityPose"/>. <br/>
        /// <br/>
        /// In other words, the returned Pose is the global transformation that moves the <paramref name="pose"/>'s Position/Rotation 
        /// with respect to the <paramref name="offsetPose"/> under the assumption that all scalings are (1,1,1). 
        /// </summary>
        public static MixedRealityPose ApplyOffsetToPose(this MixedRealityPose pose, MixedRealityPose offsetPose)
        {
            // This is the exact reverse of GetOffsetToPose:
            // A.ApplyOffsetToPose(A.GetOffsetToPose(B)) gives B, because the world-axis positions
            // add back and A·A⁻¹·B = B.
            var position = pose.Position + offsetPose.Position;
            // The order matters: the offset rotation is applied in the pose's local frame.
            var rotation = pose.Rotation * offsetPose.Rotation;

            return new MixedRealityPose(position, rotation);
        }

        #endregion Matrix4x4 Structure Extensions

        #region Utility Methods

        /// <summary>
        /// Transforms <paramref name="localDirection"/> from local space to world space.
        /// </summary>
        public static Vector3 TransformDirection(this MixedRealityPose pose, Vector3 localDirection)
        {
            // MultiplyVector ignores translation, and the unit scale keeps the direction's length
            // unchanged.
            return pose.GetMatrixFromPose().MultiplyVector(localDirection);
        }


        /// <summary>
        /// Transforms a <paramref name="worldDirection" /> by the inverse of <see cref="Matrix4x4" />
        /// </summary>
        public static Vector3 InverseTransformDirection(this Matrix4x4 matrix, Vector3 worldDirection)
        {
            // MultiplyVector ignores translation. If the matrix carries scale, the result is
            // scaled by its inverse.
            return matrix.inverse.MultiplyVector(worldDirection);
        }

        /// <summary>
        /// Transforms a <paramref name="worldDirection" /> by the inverse of <see cref="MixedRealityPose" />
        /// </summary>
        public static Vector3 InverseTransformDirection(this MixedRealityPose pose, Vector3 worldDirection)
        {
            var poseMatrix = pose.GetMatrixFromPose();
            return poseMatrix.InverseTransformDirection(worldDirection);
        }

        /// <summary>
        /// Transforms <paramref name="localPosition" /> from local space to world space.
        /// </summary>
        public static Vector3 TransformPoint(this MixedRealityPose pose, Vector3 localPosition)
        {
            // MultiplyPoint3x4 applies translation and skips the projective divide. This is valid
            // because a TRS matrix has the bottom row (0,0,0,1).
            return pose.GetMatrixFromPose().MultiplyPoint3x4(localPosition);
        }

        /// <summary>
        /// Transforms a <paramref name="worldPosition" />  by the inverse of <see cref="Matrix4x4" />
        /// </summary>
        public static Vector3 InverseTransformPoint(this Matrix4x4 matrix, Vector3 worldPosition)
        {
            // The inverse is computed on every call, and the matrix must be affine for
            // MultiplyPoint3x4.
            return matrix.inverse.MultiplyPoint3x4(worldPosition);
        }

        /// <summary>
        /// Transforms a <paramref name="worldPosition" />  by the inverse of <see cref="MixedRealityPose" />
        /// </summary>
        public static Vector3 InverseTransformPoint(this MixedRealityPose pose, Vector3 worldPosition)
        {
            var poseMatrix = pose.GetMatrixFromPose();
            return poseMatrix.InverseTransformPoint(worldPosition);
        }

        /// <summary>
        /// Transforms <paramref name="worldRotation" /> from world space to transform's local space.
        /// </summary>
        public static Quaternion InverseTransformRotation(this Transform transform, Quaternion worldRotation)
        {
            // This uses the transform's world rotation; scale has no effect.
            return Quaternion.Inverse(transform.rotation) * worldRotation;
        }

        /// <summary>
        /// Transforms <paramref name="worldRotation" /> from world space to <paramref name="initialPose" />'s local space.
        /// </summary>
        public static Quaternion InverseTransformRotation(this MixedRealityPose initialPose, Quaternion worldRotation)
        {
            return Quaternion.Inverse(initialPose.Rotation) * worldRotation;
        }

        /// <summary>
        /// Transforms <paramref name="localRotation" /> from <paramref name="initialPose" />'s local space to world space.
        /// </summary>
        public static Quaternion TransformRotation(this MixedRealityPose initialPose, Quaternion localRotation)
        {
            return initialPose.Rotation * localRotation;
        }

        /// <summary>
        /// Transforms <paramref name="localRotation" /> from <paramref name="transform" />'s local space to world space.
        /// </summary>
        public static Quaternion TransformRotation(this Transform transform, Quaternion localRotation)
        {
            return transform.rotation * localRotation;
        }

        /// <summary>
        /// Transforms a <paramref name="pose" /> from world space to <paramref name="transform" />'s Pose space.
        /// </summary>
        public static MixedRealityPose InverseTransformPose(this Transform transform, MixedRealityPose pose)
        {
            // Transform.InverseTransformPoint includes the transform's scale, but the rotation
            // step does not. With a non-unit scale the position is scaled while the rotation is
            // not.
            var localPosition = transform.InverseTransformPoint(pose.Position);
            var localRotation = transform.InverseTransformRotation(pose.Rotation);
            return new MixedRealityPose(localPosition, localRotation);
        }

        /// <summary>
        /// Transforms a <paramref name="worldPose" /> from world space to <paramref name="initialPose" />'s Pose space.
        /// </summary>
        public static MixedRealityPose InverseTransformPose(this MixedRealityPose initialPose,
            MixedRealityPose worldPose)
        {
            // The pose matrix has unit scale, so position and rotation stay consistent.
            var localPosition = initialPose.InverseTransformPoint(worldPose.Position);
            var localRotation = initialPose.InverseTransformRotation(worldPose.Rotation);
            return new MixedRealityPose(localPosition, localRotation);
        }

        /// <summary>
        /// Transforms a <paramref name="localPose" /> from <paramref name="initialPose" />'s Pose space to world space.
        /// </summary>
        public static MixedRealityPose TransformPose(this MixedRealityPose initialPose, MixedRealityPose localPose)
        {
            // This is the reverse of InverseTransformPose for the same initialPose.
            var worldPosition = initialPose.TransformPoint(localPose.Position);
            var worldRotation = initialPose.TransformRotation(localPose.Rotation);
            return new MixedRealityPose(worldPosition, worldRotation);
        }

        /// <summary>
        /// Transforms a <paramref name="localPose" /> from transform's Pose space to world space.
        /// </summary>
        public static MixedRealityPose TransformPose(this Transform transform, MixedRealityPose localPose)
        {
            // Transform.TransformPoint applies the transform's scale to the position, while the
            // rotation ignores it.
            var worldPosition = transform.TransformPoint(localPose.Position);
            var worldRotation = transform.TransformRotation(localPose.Rotation);
            return new MixedRealityPose(worldPosition, worldRotation);
        }
        #endregion Utility Methods

        #region Direction Utilities

        /// <summary>
        ///     Returns a normalized direction in <see cref="Vector3.up" /> direction
        /// </summary>
        public static Vector3 Up(this Matrix4x4 matrix)
        {
            // Normalizing removes drift from the rotation extracted out of the matrix. Down, Back
            // and Left are the negations of Up, Forward and Right.
            return (matrix.rotation * Vector3.up).normalized;
        }

        /// <summary>
        ///     Returns a normalized direction in <see cref="Vector3.down" /> direction
        /// </summary>
        public static Vector3 Down(this Matrix4x4 matrix)
        {
            return (matrix.rotation * Vector3.down).normalized;
        }

        /// <summary>
        ///     Returns a normalized direction in <see cref="Vector3.forward" /> direction
        /// </summary>
        public static Vector3 Forward(this Matrix4x4 matrix)
        {
            return (matrix.rotation * Vector3.forward).normalized;
        }

        /// <summary>
        ///     Returns a normalized direction in <see cref="Vector3.back" /> direction
        /// </summary>
        public static Vector3 Back(this Matrix4x4 matrix)
        {
            return (matrix.rotation * Vector3.back).normalized;
        }

        /// <summary>
        ///     Returns a normalized direction in <see cref="Vector3.right" /> direction
        /// </summary>
        public static Vector3 Right(this Matrix4x4 matrix)
        {
            return (matrix.rotation * Vector3.right).normalized;
        }

        /// <summary>
        ///     Returns a normalized direction in <see cref="Vector3.left" /> direction
        /// </summary>
        public static Vector3 Left(this Matrix4x4 matrix)
        {
            return (matrix.rotation * Vector3.left).normalized;
        }


        /// <summary>
        ///     Returns a normalized direction in <see cref="Vector3.up" /> direction
        /// </summary>
        public static Vector3 Up(this MixedRealityPose pose)
        {
            // This goes through a matrix and reads the rotation back. The result matches
            // pose.Rotation * Vector3.up, normalized.
            return pose.GetMatrixFromPose().Up();
        }

        /// <summary>
        ///     Returns a normalized direction in <see cref="Vector3.down" /> direction
        /// </summary>
        public static Vector3 Down(this MixedRealityPose pose)
        {
            return pose.GetMatrixFromPose().Down();
        }

        /// <summary>
        ///     Returns a normalized direction in <see cref="Vector3.forward" /> direction
        /// </summary>
        public static Vector3 Forward(this MixedRealityPose pose)
        {
            return pose.GetMatrixFromPose().Forward();
        }

        /// <summary>
        ///     Returns a normalized direction in <see cref="Vector3.back" /> direction
        /// </summary>
        public static Vector3 Back(this MixedRealityPose pose)
        {
            return pose.GetMatrixFromPose().Back();
        }

        /// <summary>
        ///     Returns a normalized direction in <see cref="Vector3.right" /> direction
        /// </summary>
        public static Vector3 Right(this MixedRealityPose pose)
        {
            return pose.GetMatrixFromPose().Right();
        }

        /// <summary>
        ///     Returns a normalized direction in <see cref="Vector3.left" /> direction
        /// </summary>
        public static Vector3 Left(this MixedRealityPose pose)
        {
            return pose.GetMatrixFromPose().Left();
        }

        #endregion Direction Utilities
    }
}
