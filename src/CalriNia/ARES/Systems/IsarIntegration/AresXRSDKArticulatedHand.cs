using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.XRSDK.Input;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    /// <summary>
    /// Articulated hand streamed from the remote headset (HoloLens, Quest or Magic Leap 2 hand).
    /// The device manager hands it the input action that a select gesture raises.
    /// </summary>
    public class AresXRSDKArticulatedHand : GenericXRSDKController
    {
        public AresXRSDKArticulatedHand(TrackingState trackingState, Handedness controllerHandedness,
            IMixedRealityInputSource inputSource = null, MixedRealityInteractionMapping[] interactions = null)
            : base(trackingState, controllerHandedness, inputSource, interactions)
        {
        }

        /// <summary>
        /// Action raised when the hand selects; None until the device manager sets it.
        /// </summary>
        public MixedRealityInputAction SelectAction { get; set; } = MixedRealityInputAction.None;
    }
}
