/*
 * Live-stream panel that switches its parent IsarOverlayWindow to half-full-screen mode each time
 * it is enabled. Initialize accepts the profile and actions but stores neither.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayLiveStreamHandlerPanel : IsarOverlayPanel
    {
        private IsarOverlayWindow _isarOverlayWindow;
        
        public void Initialize(IsarOverlayLiveStreamHandlerGUIProfile profile, IsarOverlayLiveStreamHandlerActions actions)
        {
        }

        private void OnEnable()
        {
            if (_isarOverlayWindow == null)
            {
                // The lookup is cached after the first enable. If no parent IsarOverlayWindow
                // exists, the next line throws NullReferenceException.
                _isarOverlayWindow = GetComponentInParent<IsarOverlayWindow>();
            }
            _isarOverlayWindow.SetFullScreenMode(IsarOverLayWindowFullscreenMode.HalfFullScreen);
        }
    }
}
