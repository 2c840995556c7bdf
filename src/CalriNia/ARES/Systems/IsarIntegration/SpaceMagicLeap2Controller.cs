using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.XRSDK.Input;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    /// <summary>
    /// Magic Leap 2 controller streamed from the remote headset (device name "Magic Leap 2 Controller").
    /// </summary>
    public class SpaceMagicLeap2Controller : GenericXRSDKController
    {
        public SpaceMagicLeap2Controller(TrackingState trackingState, Handedness controllerHandedness,
            IMixedRealityInputSource inputSource = null, MixedRealityInteractionMapping[] interactions = null)
            : base(trackingState, controllerHandedness, inputSource, interactions)
        {
        }
    }
}
