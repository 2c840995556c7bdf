// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.PressableButton: a button pressed by touch (near) or by a pointer click (far);
// raises TouchBegin/ButtonPressed/ButtonReleased/TouchEnd.
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class PressableButton : MonoBehaviour, IMixedRealityTouchHandler, IMixedRealityPointerHandler
    {
        public UnityEvent TouchBegin = new UnityEvent();

        public UnityEvent TouchEnd = new UnityEvent();

        public UnityEvent ButtonPressed = new UnityEvent();

        public UnityEvent ButtonReleased = new UnityEvent();

        public bool IsTouching { get; private set; }

        public bool IsPressing { get; private set; }

        /// <summary>
        /// Touch start presses the button at once here; MRTK's PressableButton raises ButtonPressed
        /// only once the finger pushes past its press distance.
        /// </summary>
        public void OnTouchStarted(HandTrackingInputEventData eventData)
        {
            if (!isActiveAndEnabled || IsTouching) return;
            IsTouching = true;
            TouchBegin.Invoke();
            IsPressing = true;
            ButtonPressed.Invoke();
            eventData?.Use();
        }

        public void OnTouchUpdated(HandTrackingInputEventData eventData)
        {
        }

        public void OnTouchCompleted(HandTrackingInputEventData eventData)
        {
            if (!IsTouching) return;
            IsTouching = false;
            if (IsPressing)
            {
                IsPressing = false;
                ButtonReleased.Invoke();
            }

            TouchEnd.Invoke();
            eventData?.Use();
        }

        public void OnPointerDown(MixedRealityPointerEventData eventData)
        {
            if (!isActiveAndEnabled || IsPressing) return;
            IsPressing = true;
            ButtonPressed.Invoke();
        }

        public void OnPointerDragged(MixedRealityPointerEventData eventData)
        {
        }

        public void OnPointerUp(MixedRealityPointerEventData eventData)
        {
            if (!IsPressing || IsTouching) return;
            IsPressing = false;
            ButtonReleased.Invoke();
        }

        public void OnPointerClicked(MixedRealityPointerEventData eventData)
        {
        }
    }
}
