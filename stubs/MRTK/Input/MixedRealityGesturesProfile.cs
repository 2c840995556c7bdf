// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.MixedRealityGesturesProfile: gesture-to-action mapping and Windows gesture settings.
using Microsoft.MixedReality.Toolkit.Windows.Input;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    [CreateAssetMenu(menuName = "Mixed Reality/Toolkit/Profiles/Mixed Reality Gestures Profile", fileName = "MixedRealityGesturesProfile", order = 0)]
    public class MixedRealityGesturesProfile : BaseMixedRealityProfile
    {
        [SerializeField]
        private WindowsGestureSettings manipulationGestures = 0;

        [SerializeField]
        private WindowsGestureSettings navigationGestures = 0;

        [SerializeField]
        private bool useRailsNavigation = false;

        [SerializeField]
        private WindowsGestureSettings railsNavigationGestures = 0;

        [SerializeField]
        private MixedRealityGestureMapping[] gestures = System.Array.Empty<MixedRealityGestureMapping>();

        public WindowsGestureSettings ManipulationGestures => manipulationGestures;

        public WindowsGestureSettings NavigationGestures => navigationGestures;

        public bool UseRailsNavigation => useRailsNavigation;

        public WindowsGestureSettings RailsNavigationGestures => railsNavigationGestures;

        public MixedRealityGestureMapping[] Gestures => gestures;
    }
}
