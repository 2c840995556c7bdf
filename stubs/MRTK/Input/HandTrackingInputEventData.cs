// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.HandTrackingInputEventData: a near-touch event at a point.
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public class HandTrackingInputEventData : InputEventData<Vector3>
    {
        public HandTrackingInputEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public IMixedRealityController Controller { get; set; }

        public void Initialize(IMixedRealityInputSource inputSource, IMixedRealityController controller, Handedness sourceHandedness, Vector3 touchPoint)
        {
            Initialize(inputSource, sourceHandedness, MixedRealityInputAction.None, touchPoint);
            Controller = controller;
        }
    }
}
