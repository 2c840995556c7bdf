// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.TrackingManagerReference (model tracking SDK): a component that finds the scene's TrackingManager and its worker.
using UnityEngine;
using Visometry.VisionLib.SDK.Core.API;

namespace Visometry.VisionLib.SDK.Core
{
    public abstract class TrackingManagerReference : MonoBehaviour
    {
        private TrackingManager _trackingManager;

        protected TrackingManager trackingManager => _trackingManager != null ? _trackingManager : _trackingManager = TrackingManager.Instance;

        protected Worker worker => trackingManager != null ? trackingManager.Worker : null;
    }
}
