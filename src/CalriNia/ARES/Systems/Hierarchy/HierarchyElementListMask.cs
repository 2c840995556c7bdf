/*
 * Implements the scrollable list mask with an MRTK ClippingBox. It sizes the box in x and y, adds
 * or removes every renderer under a list item, and turns clipping on or off. Every method returns
 * without effect when no MaskingBox is assigned.
 */
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.Hierarchy
{
    public class HierarchyElementListMask : MonoBehaviour, IScrollableListMask
    {
        public ClippingBox MaskingBox;

        public void Rescale(Vector2 currentScale)
        {
            if (!MaskingBox)
            {
                return;
            }

            // Only x and y follow the list's scale; the box keeps its current z depth.
            MaskingBox.transform.localScale = new Vector3(currentScale.x, currentScale.y, MaskingBox.transform.localScale.z);
        }

        public void Add(GameObject obj)
        {
            if (!MaskingBox)
            {
                return;
            }

            // Passing true includes renderers on inactive children, so items whose parts are
            // hidden now are still clipped once they are shown.
            foreach (Renderer rend in obj.GetComponentsInChildren<Renderer>(true))
            {
                MaskingBox.AddRenderer(rend);
            }
        }

        public void EnableMasking()
        {
            if (!MaskingBox)
            {
                return;
            }

            MaskingBox.enabled = true;
        }

        public void Remove(GameObject obj)
        {
            if (!MaskingBox)
            {
                return;
            }

            // Also walks inactive children, so it reaches the same set of renderers that Add
            // registered.
            foreach (Renderer rend in obj.GetComponentsInChildren<Renderer>(true))
            {
                MaskingBox.RemoveRenderer(rend, true);
            }
        }

        public void DisableMasking()
        {
            if (!MaskingBox)
            {
                return;
            }

            MaskingBox.enabled = false;
        }
    }
}
