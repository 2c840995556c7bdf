// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.MeshOutlineHierarchy: gives every renderer below it a MeshOutline and passes its material and width on to them.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    public class MeshOutlineHierarchy : MeshOutline
    {
        public new Material OutlineMaterial
        {
            get => base.OutlineMaterial;
            set
            {
                base.OutlineMaterial = value;
                foreach (var outline in ChildOutlines()) outline.OutlineMaterial = value;
            }
        }

        public new float OutlineWidth
        {
            get => base.OutlineWidth;
            set
            {
                base.OutlineWidth = value;
                foreach (var outline in ChildOutlines()) outline.OutlineWidth = value;
            }
        }

        private void Awake()
        {
            foreach (var renderer in GetComponentsInChildren<Renderer>(true))
            {
                if (renderer.gameObject == gameObject || renderer.GetComponent<MeshOutline>() != null) continue;
                var outline = renderer.gameObject.AddComponent<MeshOutline>();
                outline.OutlineMaterial = base.OutlineMaterial;
                outline.OutlineWidth = base.OutlineWidth;
            }
        }

        private System.Collections.Generic.IEnumerable<MeshOutline> ChildOutlines()
        {
            foreach (var outline in GetComponentsInChildren<MeshOutline>(true))
                if (outline != this) yield return outline;
        }
    }
}
