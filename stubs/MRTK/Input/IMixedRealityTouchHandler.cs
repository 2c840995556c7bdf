// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.IMixedRealityTouchHandler: receives near-touch events.
using UnityEngine.EventSystems;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealityTouchHandler : IEventSystemHandler
    {
        void OnTouchStarted(HandTrackingInputEventData eventData);

        void OnTouchCompleted(HandTrackingInputEventData eventData);

        void OnTouchUpdated(HandTrackingInputEventData eventData);
    }
}
