// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.IMixedRealitySourceStateHandler: receives input sources detected/lost.
using UnityEngine.EventSystems;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealitySourceStateHandler : IEventSystemHandler
    {
        void OnSourceDetected(SourceStateEventData eventData);

        void OnSourceLost(SourceStateEventData eventData);
    }
}
