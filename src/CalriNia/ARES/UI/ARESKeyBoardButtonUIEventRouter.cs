/*
 * Makes a UI Button respond to MRTK hand touch by invoking the Button's onClick when a touch
 * starts. The Button is looked up once, in OnEnable.
 */
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CalriNia.ARES.UI
{
    /// <summary>
    /// RequireComponent makes sure a Button exists, so GetComponent in OnEnable finds one.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ARESKeyBoardButtonUIEventRouter : MonoBehaviour, IMixedRealityTouchHandler
    {
        private Button _button;
        private bool _touchUP;

        private void OnEnable()
        {
            if (_button == null)
            {
                _button = GetComponent<Button>();
            }
        }

        public void OnTouchCompleted(HandTrackingInputEventData eventData)
        {
            _touchUP = false;
        }

        public void OnTouchStarted(HandTrackingInputEventData eventData)
        {
            // Touches that start before OnEnable has cached the button are ignored.
            if (_button == null)
            {
                return;
            }

            // The click runs only while _touchUP is false. OnTouchCompleted and the line below
            // both set it to false.
            if (!_touchUP)
            {
                _button.onClick.Invoke();
                _touchUP = false;
            }
        }

        public void OnTouchUpdated(HandTrackingInputEventData eventData)
        {

        }
    }
}
