// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.PointerHandler: relays the pointer events it receives to inspector events.
using UnityEngine;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public class PointerHandler : MonoBehaviour, IMixedRealityPointerHandler
    {
        public PointerUnityEvent OnPointerDown = new PointerUnityEvent();
        public PointerUnityEvent OnPointerDragged = new PointerUnityEvent();
        public PointerUnityEvent OnPointerUp = new PointerUnityEvent();
        public PointerUnityEvent OnPointerClicked = new PointerUnityEvent();

        /// <summary>
        /// Events already marked used are still relayed here, unlike MRTK's handler, which skips
        /// them.
        /// </summary>
        void IMixedRealityPointerHandler.OnPointerDown(MixedRealityPointerEventData eventData) => OnPointerDown.Invoke(eventData);

        void IMixedRealityPointerHandler.OnPointerDragged(MixedRealityPointerEventData eventData) => OnPointerDragged.Invoke(eventData);

        void IMixedRealityPointerHandler.OnPointerUp(MixedRealityPointerEventData eventData) => OnPointerUp.Invoke(eventData);

        void IMixedRealityPointerHandler.OnPointerClicked(MixedRealityPointerEventData eventData) => OnPointerClicked.Invoke(eventData);
    }
}
