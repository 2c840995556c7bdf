// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.IMixedRealityPointerHandler: receives pointer down/drag/up/click.
using UnityEngine.EventSystems;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealityPointerHandler : IEventSystemHandler
    {
        void OnPointerDown(MixedRealityPointerEventData eventData);

        void OnPointerDragged(MixedRealityPointerEventData eventData);

        void OnPointerUp(MixedRealityPointerEventData eventData);

        void OnPointerClicked(MixedRealityPointerEventData eventData);
    }
}
