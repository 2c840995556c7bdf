// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.TrackingAnchor (model tracking SDK): a tracked object with its tracking events; without a tracker the events never fire.
using UnityEngine;
using UnityEngine.Events;

namespace Visometry.VisionLib.SDK.Core
{
    public class TrackingAnchor : MonoBehaviour
    {
        public UnityEvent OnTracked = new UnityEvent();
        public UnityEvent OnTrackingCritical = new UnityEvent();
        public UnityEvent OnTrackingLost = new UnityEvent();

        private Camera _slamCamera;
        private Vector3 _modelUpVector = Vector3.up;
        private bool _keepUpright;

        public void SetSLAMCamera(Camera slamCamera) => _slamCamera = slamCamera;

        public void SetModelUpVector(Vector3 upVector) => _modelUpVector = upVector;

        public Vector3 GetModelUpVector() => _modelUpVector;

        public void SetKeepUpright(bool keepUpright) => _keepUpright = keepUpright;

        /// <summary>Would send the current transform to the tracker as the initial pose.</summary>
        public void SetTransformAsInitPose()
        {
        }
    }
}
