/*
 * Places a reference image model and an optional axes gizmo at a registered pose, with the
 * reference sized to given world dimensions.
 */
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;


namespace CalriNia.ARES.Systems.SpatialAwareness.ImageTracking
{
    /// <summary>
    /// Allows to the visual representation of tracking information.
    /// </summary>
    public class ImageTrackingVisualizer : CalriNiaGUIElement
    {
        [SerializeField]
        private Transform referenceVisualizer;

        [SerializeField]
        private Transform axesVisualizer;
        
        public void Initialize(ImageTrackingGUIActions actions, Vector3 position, Quaternion rotation, Vector3 scale)
        {
            gameObject.name = "ImageTrackingVisualizer";
            
            transform.position = position;
            transform.rotation = rotation;

            // Dividing by the parent's lossy scale makes the world width and depth equal scale.x
            // and scale.z. For example, scale.x 0.4 under a parent with lossy x 2 gives a local x
            // of 0.2. The height is left unchanged.
            referenceVisualizer.transform.localScale = new Vector3(
                scale.x / referenceVisualizer.transform.parent.lossyScale.x,
                referenceVisualizer.transform.localScale.y,
                scale.z / referenceVisualizer.transform.parent.lossyScale.z);
            
        }

        public void ShowReference(bool show)
        {
            referenceVisualizer.gameObject.SetActive(show);
        }
        
        public void ShowAxes(bool show)
        {
            if (show)
            {
                //Reset the rotation of the axes...
                axesVisualizer.rotation = Quaternion.identity;
                
                //...and align their right axis with the horizontal plane.
                axesVisualizer.right = Vector3.ProjectOnPlane(transform.right, Vector3.up);
            }
            
            // When hidden, the axes keep their last orientation; it is recomputed only when they
            // are shown.
            axesVisualizer.gameObject.SetActive(show);
        }
    }
}
