using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.XRSDK.Input;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    /// <summary>
    /// Quest 2 touch controller streamed from the remote headset (device name "Quest 2 Controller").
    /// </summary>
    public class MetaQuest2Controller : GenericXRSDKController
    {
        public MetaQuest2Controller(TrackingState trackingState, Handedness controllerHandedness,
            IMixedRealityInputSource inputSource = null, MixedRealityInteractionMapping[] interactions = null)
            : base(trackingState, controllerHandedness, inputSource, interactions)
        {
        }
    }
}
