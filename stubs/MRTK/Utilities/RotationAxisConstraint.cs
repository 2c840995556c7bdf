// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.RotationAxisConstraint: removes rotation about the frozen axes.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    public class RotationAxisConstraint : TransformConstraint
    {
        [SerializeField]
        private AxisFlags constraintOnRotation = 0;

        [SerializeField]
        private bool useLocalSpaceForConstraint = false;

        public AxisFlags ConstraintOnRotation
        {
            get => constraintOnRotation;
            set => constraintOnRotation = value;
        }

        public bool UseLocalSpaceForConstraint
        {
            get => useLocalSpaceForConstraint;
            set => useLocalSpaceForConstraint = value;
        }

        public override TransformFlags ConstraintType => TransformFlags.Rotate;

        /// <summary>
        /// Ignores useLocalSpaceForConstraint and always zeroes angles in the start pose's frame;
        /// MRTK switches between world and local axes on that flag.
        /// </summary>
        public override void ApplyConstraint(ref MixedRealityTransform transform)
        {
            Quaternion start = worldPoseOnManipulationStart.Rotation;
            Quaternion delta = Quaternion.Inverse(start) * transform.Rotation;
            Vector3 euler = delta.eulerAngles;
            if ((constraintOnRotation & AxisFlags.XAxis) != 0) euler.x = 0;
            if ((constraintOnRotation & AxisFlags.YAxis) != 0) euler.y = 0;
            if ((constraintOnRotation & AxisFlags.ZAxis) != 0) euler.z = 0;
            transform.Rotation = start * Quaternion.Euler(euler);
        }
    }
}
