/*
 * Controller for the XR live-stream panel. InitializePanel initializes the panel and then
 * immediately asks the handler for the current streaming state through
 * RequestToSetStreamingTexture. SetStreamingCamera renders the given camera into the profile's
 * RenderTexture.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayLiveXRStreamHandlerGUIController_Isar : IsarOverLayPanelHandlerGUIController, IIsarOverlayLiveStreamHandlerGUIController
    {
        private IsarOverlayLiveStreamHandlerActions _streamingPanelActions;
        private IsarOverlayLiveStreamHandlerGUIProfile _streamingPanelProfile;

        private IsarXROverlayLiveStreamHandlerPanel _streamingPanel
            => (IsarXROverlayLiveStreamHandlerPanel)Panel;

        public IsarOverlayLiveXRStreamHandlerGUIController_Isar(IsarOverlayLiveStreamHandlerGUIProfile profile,
            IsarOverlayLiveStreamHandlerActions actions) : base(profile, actions)
        {
            _streamingPanelActions = actions;
            _streamingPanelProfile = profile;
        }

        protected override void InitializePanel()
        {
            _streamingPanel.Initialize(_streamingPanelProfile, _streamingPanelActions);
            // This is invoked without a null check, so the actions must carry this delegate, which
            // the XR handler's SetGuiActions supplies.
            _streamingPanelActions.RequestToSetStreamingTexture();
        }

        protected override void CreatePanelObjects()
        {
            
        }

        public void SetStreamingTextureToPanel(bool isStreaming)
        {
            if (_streamingPanel)
            {
            }
        }

        public void SetStreamingCamera(Camera streamingCamera)
        {
            // Setting targetTexture sends the camera's output into the texture instead of the
            // screen. streamingCamera must not be null, which the handlers check before calling.
            streamingCamera.targetTexture = _streamingPanelProfile.IsarStreamTexture;
        }
    }
}
