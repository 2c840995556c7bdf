/*
 * XR live-stream panel that sets its parent IsarOverlayWindow to half-full-screen mode each time
 * it is enabled. It caches the window after the first lookup.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarXROverlayLiveStreamHandlerPanel : IsarOverlayPanel
    {
        [SerializeField] private Button FullScreenButton;
        [SerializeField] private Button UndoFullScreenButton;
        private IsarOverlayWindow _isarOverlayWindow;

        public void Initialize(IsarOverlayLiveStreamHandlerGUIProfile profile, IsarOverlayLiveStreamHandlerActions actions)
        {

        }

        private void OnEnable()
        {
            if (_isarOverlayWindow == null)
            {
                // The window is found once and reused. Without such a parent, the next line throws
                // NullReferenceException.
                _isarOverlayWindow = GetComponentInParent<IsarOverlayWindow>();
            }
            _isarOverlayWindow.SetFullScreenMode(IsarOverLayWindowFullscreenMode.HalfFullScreen);
        }
    }
}
