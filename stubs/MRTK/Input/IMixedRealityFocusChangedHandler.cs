// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.IMixedRealityFocusChangedHandler: receives a pointer's focus change.
using UnityEngine.EventSystems;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealityFocusChangedHandler : IEventSystemHandler
    {
        void OnBeforeFocusChange(FocusEventData eventData);

        void OnFocusChanged(FocusEventData eventData);
    }
}
