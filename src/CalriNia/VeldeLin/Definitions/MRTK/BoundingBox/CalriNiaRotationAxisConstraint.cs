/*
 * Limits rotation during an MRTK manipulation by removing locked Euler components from the
 * rotation applied since manipulation began. ApplyConstraint measures that change against
 * worldPoseOnManipulationStart, either in the object's starting frame or in world space. It zeroes
 * the flagged components and rebuilds the pose rotation from the start rotation and the reduced
 * change.
 */
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.MRTK.BoundingBox
{
    public class CalriNiaRotationAxisConstraint : TransformConstraint
    {
        [EnumFlags]
        [Tooltip("Constrain rotation about an axis")]
        [SerializeField]
        private LockAxes _constraintOnRotation = default;

        [Tooltip("Check if object rotation should be in local space of object being manipulated instead of world space.")]
        [SerializeField]
        private bool _useLocalSpaceForConstraint = false;

        public LockAxes ConstraintOnRotation
        {
            get => _constraintOnRotation;
            set => _constraintOnRotation = value;
        }

        public bool UseLocalSpaceForConstraint
        {
            get => _useLocalSpaceForConstraint;
            set => _useLocalSpaceForConstraint = value;
        }
        
        public override TransformFlags ConstraintType => TransformFlags.Rotate;

        public override void ApplyConstraint(ref MixedRealityTransform pose)
        {
            Vector3 euler;

            if (_useLocalSpaceForConstraint)
            {
                // The rotation applied since start, measured in the object's start frame.
                Quaternion diff = Quaternion.Inverse(worldPoseOnManipulationStart.Rotation) * pose.Rotation;
                euler = diff.eulerAngles;
            }
            else
            {
                // World mode puts the change on the left (current = diff × start), so diff is
                // expressed in world axes.
                Quaternion diff = pose.Rotation * Quaternion.Inverse(worldPoseOnManipulationStart.Rotation);
                euler = diff.eulerAngles;
            }
            // eulerAngles gives each angle in the range 0 to 360, decomposed in Unity's order (Z,
            // then X, then Y); zeroing one component leaves the other two exactly as decomposed.
            if (_constraintOnRotation.HasFlag(LockAxes.LockX))
            {
                euler.x = 0f;
            }

            if (_constraintOnRotation.HasFlag(LockAxes.LockY))
            {
                // Example in world mode: start rotation identity, proposed Euler(0, 30, 0), Y
                // locked; diff is (0, 30, 0), becomes (0, 0, 0), and the rotation stays at the
                // start.
                euler.y = 0f;
            }

            if (_constraintOnRotation.HasFlag(LockAxes.LockZ))
            {
                euler.z = 0f;
            }

            if (_useLocalSpaceForConstraint)
            {
                // Each branch multiplies on the same side it used to extract the change, so with
                // no axis locked the proposed rotation comes back unchanged up to rounding.
                pose.Rotation = worldPoseOnManipulationStart.Rotation * Quaternion.Euler(euler);
            }
            else
            {
                pose.Rotation = Quaternion.Euler(euler) * worldPoseOnManipulationStart.Rotation;
            }
        }
    }
}
