// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.IMixedRealityController: a tracked controller or hand.
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    /// <summary>
    /// Has no Interactions mapping array, which MRTK's IMixedRealityController declares.
    /// </summary>
    public interface IMixedRealityController
    {
        bool Enabled { get; set; }

        TrackingState TrackingState { get; }

        Handedness ControllerHandedness { get; }

        IMixedRealityInputSource InputSource { get; }

        IMixedRealityControllerVisualizer Visualizer { get; }

        bool IsPositionAvailable { get; }

        bool IsPositionApproximate { get; }

        bool IsRotationAvailable { get; }

        Vector3 AngularVelocity { get; }

        Vector3 Velocity { get; }

        bool IsInPointingPose { get; }
    }
}
