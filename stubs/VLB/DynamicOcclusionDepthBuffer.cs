// Stand-in for Volumetric Light Beam's VLB.DynamicOcclusionDepthBuffer (volumetric lighting plug-in): the depth-buffer occlusion component; no rendering to occlude.
using UnityEngine;

namespace VLB
{
    public class DynamicOcclusionDepthBuffer : MonoBehaviour
    {
        /// <summary>Would re-render the occlusion depth now; there is nothing to render.</summary>
        public void ProcessOcclusionManually()
        {
        }
    }
}
