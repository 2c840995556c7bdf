// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.TransformConstraint: a constraint a manipulation applies to the target pose.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    public abstract class TransformConstraint : MonoBehaviour
    {
        [SerializeField]
        private ManipulationHandFlags handType = ManipulationHandFlags.OneHanded | ManipulationHandFlags.TwoHanded;

        [SerializeField]
        private ManipulationProximityFlags proximityType = ManipulationProximityFlags.Near | ManipulationProximityFlags.Far;

        [SerializeField]
        private int executionOrder = 0;

        protected MixedRealityTransform worldPoseOnManipulationStart;

        public ManipulationHandFlags HandType
        {
            get => handType;
            set => handType = value;
        }

        public ManipulationProximityFlags ProximityType
        {
            get => proximityType;
            set => proximityType = value;
        }

        public int ExecutionPriority
        {
            get => executionOrder;
            set => executionOrder = value;
        }

        public abstract TransformFlags ConstraintType { get; }

        public virtual void Initialize(MixedRealityTransform worldPose)
        {
            worldPoseOnManipulationStart = worldPose;
        }

        public abstract void ApplyConstraint(ref MixedRealityTransform transform);
    }
}
