// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.IMixedRealityEyeGazeProvider: eye gaze origin and direction.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealityEyeGazeProvider : IMixedRealityGazeProvider
    {
        bool IsEyeTrackingEnabledAndValid { get; }

        bool IsEyeTrackingDataValid { get; }

        bool IsEyeTrackingEnabled { get; set; }

        bool IsEyeCalibrationValid { get; }

        void UpdateEyeGaze(IMixedRealityEyeGazeDataProvider provider, Ray eyeRay, System.DateTime timestamp);
    }
}
