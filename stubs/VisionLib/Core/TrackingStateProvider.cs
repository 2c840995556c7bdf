// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.TrackingStateProvider (model tracking SDK): UnityEvents for one anchor's tracking state; without a tracker none fire.
using UnityEngine;
using UnityEngine.Events;

namespace Visometry.VisionLib.SDK.Core
{
    public class TrackingStateProvider : MonoBehaviour
    {
        public string trackingAnchorName = "TrackedObject";
        public UnityEvent tracked = new UnityEvent();
        public UnityEvent trackingCritical = new UnityEvent();
        public UnityEvent trackingLost = new UnityEvent();
    }
}
