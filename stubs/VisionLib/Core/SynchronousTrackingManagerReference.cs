// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.SynchronousTrackingManagerReference (model tracking SDK): a component that finds the scene's SynchronousTrackingManager.
using UnityEngine;

namespace Visometry.VisionLib.SDK.Core
{
    public abstract class SynchronousTrackingManagerReference : MonoBehaviour
    {
        private SynchronousTrackingManager _manager;

        protected SynchronousTrackingManager syncTrackingManager =>
            _manager != null ? _manager : _manager = FindObjectOfType<SynchronousTrackingManager>();
    }
}
