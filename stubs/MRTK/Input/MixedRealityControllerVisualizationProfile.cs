// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.MixedRealityControllerVisualizationProfile: the visualizer prefabs of the hands.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    [CreateAssetMenu(menuName = "Mixed Reality/Toolkit/Profiles/Mixed Reality Controller Visualization Profile", fileName = "MixedRealityControllerVisualizationProfile", order = 0)]
    public class MixedRealityControllerVisualizationProfile : BaseMixedRealityProfile
    {
        [SerializeField]
        private GameObject globalLeftHandVisualizer;

        [SerializeField]
        private GameObject globalRightHandVisualizer;

        public GameObject GlobalLeftHandVisualizer => globalLeftHandVisualizer;

        public GameObject GlobalRightHandVisualizer => globalRightHandVisualizer;
    }
}
