// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.XRSDK.Input.GenericXRSDKController: a controller backed by an XR SDK input device.
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace Microsoft.MixedReality.Toolkit.XRSDK.Input
{
    public class GenericXRSDKController : BaseController
    {
        public GenericXRSDKController(TrackingState trackingState, Handedness controllerHandedness, IMixedRealityInputSource inputSource = null, MixedRealityInteractionMapping[] interactions = null)
            : base(trackingState, controllerHandedness, inputSource, interactions)
        {
        }

        /// <summary>
        /// The body is empty here, while MRTK's version updates tracking and input from the device.
        /// </summary>
        public virtual void UpdateController(UnityEngine.XR.InputDevice inputDevice)
        {
        }
    }
}
