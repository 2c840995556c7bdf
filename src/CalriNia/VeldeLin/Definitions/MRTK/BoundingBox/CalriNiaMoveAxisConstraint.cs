/*
 * Keeps locked axes of an MRTK manipulation's position at the values they had when manipulation
 * began. ApplyConstraint takes the proposed pose by reference. For each axis flagged in
 * _constraintOnMovement, it copies that coordinate from worldPoseOnManipulationStart, the start
 * pose held by the base TransformConstraint. _useLocalSpaceForConstraint picks whether axes are
 * measured in world space or in the frame of the starting rotation.
 */
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.MRTK.BoundingBox
{
    public class CalriNiaMoveAxisConstraint : TransformConstraint
    {
        [Tooltip("Constrain movement along an axis")]
        [EnumFlags]
        [SerializeField]
        private LockAxes _constraintOnMovement;

        [Tooltip("Relative to rotation at manipulation start or world")]
        [SerializeField]
        private bool _useLocalSpaceForConstraint = false;
                
        public LockAxes ConstraintOnMovement
        {
            get => _constraintOnMovement;
            set => _constraintOnMovement = value;
        }

        public bool UseLocalSpaceForConstraint
        {
            get => _useLocalSpaceForConstraint;
            set => _useLocalSpaceForConstraint = value;
        }
        
        /// <summary>
        /// Marks this constraint as one that applies to movement.
        /// </summary>
        public override TransformFlags ConstraintType => TransformFlags.Move;

        public override void ApplyConstraint(ref MixedRealityTransform pose)
        {
            // Multiplying a world vector by this inverse expresses it in the object's starting
            // frame, and multiplying by the start rotation maps it back to world space.
            var localRotInverse = Quaternion.Inverse(worldPoseOnManipulationStart.Rotation);

            var position = pose.Position;

            if (_constraintOnMovement.HasFlag(LockAxes.LockX))
            {
                // Local mode rotates the proposed position into the start frame, replaces X with
                // the start position's X in that frame, then rotates back. Each locked axis makes
                // its own round trip, and the rotations cancel, so handling X, Y and Z in sequence
                // gives the same result as one combined step, up to float rounding.
                if (_useLocalSpaceForConstraint)
                {
                    position = localRotInverse * position;
                    position.x = (localRotInverse * worldPoseOnManipulationStart.Position).x;
                    position = worldPoseOnManipulationStart.Rotation * position;
                }
                else
                {
                    // Example in world mode: start position (1, 2, 3), proposed (4, 5, 6), X
                    // locked, gives (1, 5, 6).
                    position.x = worldPoseOnManipulationStart.Position.x;
                }
            }

            if (_constraintOnMovement.HasFlag(LockAxes.LockY))
            {
                if (_useLocalSpaceForConstraint)
                {
                    position = localRotInverse * position;
                    position.y = (localRotInverse * worldPoseOnManipulationStart.Position).y;
                    position = worldPoseOnManipulationStart.Rotation * position;
                }
                else
                {
                    position.y = worldPoseOnManipulationStart.Position.y;
                }
            }

            if (_constraintOnMovement.HasFlag(LockAxes.LockZ))
            {
                if (_useLocalSpaceForConstraint)
                {
                    position = localRotInverse * position;
                    position.z = (localRotInverse * worldPoseOnManipulationStart.Position).z;
                    position = worldPoseOnManipulationStart.Rotation * position;
                }
                else
                {
                    position.z = worldPoseOnManipulationStart.Position.z;
                }
            }

            // Pose is a ref parameter, so this write replaces the position the manipulation
            // proposed.
            pose.Position = position;
        }
    }
}
