// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.MixedRealityToolkitConfigurationProfile: which systems the toolkit runs, with their profiles.
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit
{
    [CreateAssetMenu(menuName = "Mixed Reality/Toolkit/Mixed Reality Toolkit Configuration Profile", fileName = "MixedRealityToolkitConfigurationProfile", order = 0)]
    public class MixedRealityToolkitConfigurationProfile : BaseMixedRealityProfile
    {
        [SerializeField]
        private bool enableInputSystem = true;

        [SerializeField]
        private MixedRealityInputSystemProfile inputSystemProfile;

        [SerializeField]
        private bool enableSpatialAwarenessSystem = false;

        [SerializeField]
        private SpatialAwareness.MixedRealitySpatialAwarenessSystemProfile spatialAwarenessSystemProfile;

        [SerializeField]
        private bool enableTeleportSystem = true;

        [SerializeField]
        private bool enableCameraSystem = true;

        [SerializeField]
        private bool enableBoundarySystem = false;

        public bool IsInputSystemEnabled
        {
            // Returns only the flag; in MRTK it is also false when no input system profile or
            // system type is set.
            get => enableInputSystem;
            set => enableInputSystem = value;
        }

        public MixedRealityInputSystemProfile InputSystemProfile
        {
            get => inputSystemProfile;
            internal set => inputSystemProfile = value;
        }

        public bool IsSpatialAwarenessSystemEnabled
        {
            // Returns only the flag; in MRTK it is also false when no system type is set.
            get => enableSpatialAwarenessSystem;
            set => enableSpatialAwarenessSystem = value;
        }

        public SpatialAwareness.MixedRealitySpatialAwarenessSystemProfile SpatialAwarenessSystemProfile
        {
            get => spatialAwarenessSystemProfile;
            internal set => spatialAwarenessSystemProfile = value;
        }

        public bool IsTeleportSystemEnabled
        {
            get => enableTeleportSystem;
            set => enableTeleportSystem = value;
        }

        public bool IsCameraSystemEnabled
        {
            get => enableCameraSystem;
            set => enableCameraSystem = value;
        }

        public bool IsBoundarySystemEnabled
        {
            get => enableBoundarySystem;
            set => enableBoundarySystem = value;
        }
    }
}
