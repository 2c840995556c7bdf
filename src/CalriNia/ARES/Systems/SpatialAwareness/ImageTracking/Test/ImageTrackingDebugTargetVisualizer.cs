/*
 * Destroys its own GameObject on Awake in player builds, so it exists only in the editor.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.SpatialAwareness.ImageTracking.Test
{
    public class ImageTrackingDebugTargetVisualizer : MonoBehaviour
    {
        private void Awake()
        {
            if (!Application.isEditor)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
