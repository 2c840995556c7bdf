/*
 * Shows a back-to-origin button only while the list's horizontal position is away from zero and
 * the handle is not grabbed. Awake sets the first state and subscribes to HorizontalScrolled; each
 * scroll re-checks using the last stored grab flag, and OnDestroy unsubscribes.
 */
using UnityEngine;

namespace CalriNia.ARES.GlobalGUI.ScrollableLists
{
    public class BackToOriginButtonBehaviour : MonoBehaviour
    {
        public ScrollableList ScrollableList;
        public GameObject BackToOriginButton;

        bool _handleGrabbed;

        private void Awake()
        {
            ChangeHorizontalValue(false);
            ScrollableList.HorizontalScrolled += ScrollableList_Scrolled;
        }

        private void OnDestroy()
        {
            ScrollableList.HorizontalScrolled -= ScrollableList_Scrolled;
        }
        
        private void ScrollableList_Scrolled(object sender, HorizontalScrollUpdateIDEventArgs e)
        {
            ChangeHorizontalValue(_handleGrabbed);
        }

        public void ChangeHorizontalValue(bool isHandleGrabbed)
        {
            if (!BackToOriginButton || !ScrollableList)
            {
                return;
            }

            // Stored so that later scroll events keep the button hidden until this is called again
            // with false.
            _handleGrabbed = isHandleGrabbed;

            if (_handleGrabbed)
            {
                BackToOriginButton.SetActive(false);
                return;
            }

            var state = !Mathf.Approximately(ScrollableList.HorizontalPosition, 0);
            BackToOriginButton.SetActive(state);
        }
    }
}
