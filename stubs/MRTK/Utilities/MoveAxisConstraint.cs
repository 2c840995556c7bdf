// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.MoveAxisConstraint: keeps the position on the frozen axes.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    public class MoveAxisConstraint : TransformConstraint
    {
        [SerializeField]
        private AxisFlags constraintOnMovement = 0;

        [SerializeField]
        private bool useLocalSpaceForConstraint = false;

        public AxisFlags ConstraintOnMovement
        {
            get => constraintOnMovement;
            set => constraintOnMovement = value;
        }

        public bool UseLocalSpaceForConstraint
        {
            get => useLocalSpaceForConstraint;
            set => useLocalSpaceForConstraint = value;
        }

        public override TransformFlags ConstraintType => TransformFlags.Move;

        public override void ApplyConstraint(ref MixedRealityTransform transform)
        {
            Vector3 start = worldPoseOnManipulationStart.Position;
            Vector3 position = transform.Position;
            if (useLocalSpaceForConstraint)
            {
                Quaternion inverse = Quaternion.Inverse(worldPoseOnManipulationStart.Rotation);
                Vector3 local = inverse * (position - start);
                if ((constraintOnMovement & AxisFlags.XAxis) != 0) local.x = 0;
                if ((constraintOnMovement & AxisFlags.YAxis) != 0) local.y = 0;
                if ((constraintOnMovement & AxisFlags.ZAxis) != 0) local.z = 0;
                transform.Position = start + worldPoseOnManipulationStart.Rotation * local;
                return;
            }

            if ((constraintOnMovement & AxisFlags.XAxis) != 0) position.x = start.x;
            if ((constraintOnMovement & AxisFlags.YAxis) != 0) position.y = start.y;
            if ((constraintOnMovement & AxisFlags.ZAxis) != 0) position.z = start.z;
            transform.Position = position;
        }
    }
}
