// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.MixedRealityInputSystemProfile: input system configuration.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    [CreateAssetMenu(menuName = "Mixed Reality/Toolkit/Profiles/Mixed Reality Input System Profile", fileName = "MixedRealityInputSystemProfile", order = 0)]
    public class MixedRealityInputSystemProfile : BaseMixedRealityProfile
    {
        [SerializeField]
        private MixedRealityHandTrackingProfile handTrackingProfile;

        [SerializeField]
        private MixedRealityGesturesProfile gesturesProfile;

        [SerializeField]
        private MixedRealityControllerVisualizationProfile controllerVisualizationProfile;

        public MixedRealityHandTrackingProfile HandTrackingProfile
        {
            get => handTrackingProfile;
            internal set => handTrackingProfile = value;
        }

        public MixedRealityGesturesProfile GesturesProfile
        {
            get => gesturesProfile;
            internal set => gesturesProfile = value;
        }

        public MixedRealityControllerVisualizationProfile ControllerVisualizationProfile
        {
            get => controllerVisualizationProfile;
            internal set => controllerVisualizationProfile = value;
        }
    }
}
