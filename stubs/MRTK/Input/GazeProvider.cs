// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.GazeProvider: gaze along the main camera; no cursor, no raycast.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public class GazeProvider : IMixedRealityEyeGazeProvider
    {
        private Ray? eyeRay;

        public bool Enabled { get; set; } = true;

        public IMixedRealityInputSource GazeInputSource { get; set; }

        public IMixedRealityPointer GazePointer { get; set; }

        public IMixedRealityCursor GazeCursor { get; set; }

        public GameObject GazeTarget { get; set; }

        public Vector3 HitPosition { get; set; }

        public Vector3 GazeOrigin
        {
            get
            {
                // Any eye ray ever received wins, even with IsEyeTrackingEnabled off; MRTK uses it
                // only while eye tracking is enabled and valid.
                if (eyeRay.HasValue) return eyeRay.Value.origin;
                Camera main = Microsoft.MixedReality.Toolkit.Utilities.CameraCache.Main;
                return main != null ? main.transform.position : Vector3.zero;
            }
        }

        public Vector3 GazeDirection
        {
            get
            {
                if (eyeRay.HasValue) return eyeRay.Value.direction;
                Camera main = Microsoft.MixedReality.Toolkit.Utilities.CameraCache.Main;
                return main != null ? main.transform.forward : Vector3.forward;
            }
        }

        public GameObject GameObjectReference => Microsoft.MixedReality.Toolkit.Utilities.CameraCache.Main != null ? Microsoft.MixedReality.Toolkit.Utilities.CameraCache.Main.gameObject : null;

        public bool IsEyeTrackingEnabledAndValid => IsEyeTrackingEnabled && IsEyeTrackingDataValid;

        /// <summary>
        /// Never goes stale here, unlike MRTK, which times eye data out.
        /// </summary>
        public bool IsEyeTrackingDataValid => eyeRay.HasValue;

        public bool IsEyeTrackingEnabled { get; set; }

        public bool IsEyeCalibrationValid => false;

        public System.DateTime Timestamp { get; private set; }

        public void UpdateEyeGaze(IMixedRealityEyeGazeDataProvider provider, Ray eyeRay, System.DateTime timestamp)
        {
            this.eyeRay = eyeRay;
            Timestamp = timestamp;
        }
    }
}
