// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.MeshOutline: an outline drawn around one renderer's mesh (material and width kept; no rendering).
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    public class MeshOutline : MonoBehaviour
    {
        [SerializeField] private Material outlineMaterial;
        [SerializeField] private float outlineWidth = 0.01f;

        public Material OutlineMaterial
        {
            get => outlineMaterial;
            set => outlineMaterial = value;
        }

        public float OutlineWidth
        {
            get => outlineWidth;
            set => outlineWidth = value;
        }
    }
}
