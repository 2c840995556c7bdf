// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.IMixedRealityFocusHandler: receives focus enter/exit on an object.
using UnityEngine.EventSystems;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealityFocusHandler : IEventSystemHandler
    {
        void OnFocusEnter(FocusEventData eventData);

        void OnFocusExit(FocusEventData eventData);
    }
}
