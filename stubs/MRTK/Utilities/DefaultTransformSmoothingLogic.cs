// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.DefaultTransformSmoothingLogic: frame-rate independent easing.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    public class DefaultTransformSmoothingLogic : ITransformSmoothingLogic
    {
        /// <summary>
        /// A lerp time of 0 jumps to the goal; values toward 1 keep more of the source each frame
        /// (the share kept is lerpTime to the power of the elapsed seconds).
        /// </summary>
        public Vector3 SmoothPosition(Vector3 source, Vector3 goal, float lerpTime, float deltaTime)
        {
            float t = lerpTime == 0f ? 1f : 1f - Mathf.Pow(lerpTime, deltaTime);
            return Vector3.Lerp(source, goal, t);
        }
    }
}
