// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.MixedRealityHandTrackingProfile: hand visualisation switches.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    [CreateAssetMenu(menuName = "Mixed Reality/Toolkit/Profiles/Mixed Reality Hand Tracking Profile", fileName = "MixedRealityHandTrackingProfile", order = 0)]
    public class MixedRealityHandTrackingProfile : BaseMixedRealityProfile
    {
        [SerializeField]
        private bool enableHandMeshVisualization = false;

        [SerializeField]
        private bool enableHandJointVisualization = false;

        public bool EnableHandMeshVisualization
        {
            get => enableHandMeshVisualization;
            set => enableHandMeshVisualization = value;
        }

        public bool EnableHandJointVisualization
        {
            get => enableHandJointVisualization;
            set => enableHandJointVisualization = value;
        }
    }
}
