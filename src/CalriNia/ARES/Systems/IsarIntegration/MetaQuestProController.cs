using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.XRSDK.Input;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    /// <summary>
    /// Quest Pro touch controller streamed from the remote headset (device name "Quest Pro Controller").
    /// </summary>
    public class MetaQuestProController : GenericXRSDKController
    {
        public MetaQuestProController(TrackingState trackingState, Handedness controllerHandedness,
            IMixedRealityInputSource inputSource = null, MixedRealityInteractionMapping[] interactions = null)
            : base(trackingState, controllerHandedness, inputSource, interactions)
        {
        }
    }
}
