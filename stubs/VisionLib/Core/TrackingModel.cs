// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.TrackingModel (model tracking SDK): the model geometry handed to the tracker, with its root and use flag.
using UnityEngine;

namespace Visometry.VisionLib.SDK.Core
{
    public class TrackingModel : MonoBehaviour
    {
        public Transform rootTransform;

        public bool UseForTracking { get; private set; } = true;

        public void SetUseModelForTracking(bool useForTracking) => UseForTracking = useForTracking;

        /// <summary>Would send the model's meshes to the tracker; there is no tracker to send to.</summary>
        public void UpdateModelProperties(bool forceUpdate = false)
        {
        }
    }
}
