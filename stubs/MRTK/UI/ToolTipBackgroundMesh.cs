// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.ToolTipBackgroundMesh: the tooltip's background, a mesh renderer set in the inspector; no rendering.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class ToolTipBackgroundMesh : MonoBehaviour
    {
        [SerializeField]
        private MeshRenderer backgroundRenderer;

        public MeshRenderer BackgroundRenderer
        {
            get => backgroundRenderer;
            set => backgroundRenderer = value;
        }
    }
}
