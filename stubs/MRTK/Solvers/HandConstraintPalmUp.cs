// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.Solvers.HandConstraintPalmUp: a HandConstraint for an upward palm.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities.Solvers
{
    public class HandConstraintPalmUp : HandConstraint
    {
        [SerializeField]
        [Range(0.0f, 90.0f)]
        private float facingCameraTrackingThreshold = 80.0f;

        [SerializeField]
        private bool requireFlatHand = false;

        public float FacingCameraTrackingThreshold
        {
            get => facingCameraTrackingThreshold;
            set => facingCameraTrackingThreshold = value;
        }

        public bool RequireFlatHand
        {
            get => requireFlatHand;
            set => requireFlatHand = value;
        }
    }
}
