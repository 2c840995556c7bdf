/*
 * Controller for the live-stream panel. It stores the profile and actions given to its constructor
 * and implements the live-stream controller interface. Its panel-initialization, texture and
 * camera methods leave the panel and the camera as they are.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayLiveStreamHandlerGUIController_Isar : IsarOverLayPanelHandlerGUIController, IIsarOverlayLiveStreamHandlerGUIController
    {
        private IsarOverlayLiveStreamHandlerActions _streamingPanelActions;
        private IsarOverlayLiveStreamHandlerGUIProfile _streamingPanelProfile;
        private RenderTexture _streamingTexture;

        /// <summary>
        /// Casts the base Panel to the live-stream panel type.
        /// </summary>
        private IsarOverlayLiveStreamHandlerPanel _streamingPanel
            => (IsarOverlayLiveStreamHandlerPanel)Panel;

        public IsarOverlayLiveStreamHandlerGUIController_Isar(IsarOverlayLiveStreamHandlerGUIProfile profile,
            IsarOverlayLiveStreamHandlerActions actions) : base(profile, actions)
        {
            _streamingPanelActions = actions;
            _streamingPanelProfile = profile;
        }

        protected override void InitializePanel()
        {
        }

        protected override void CreatePanelObjects()
        {
            
        }

        /// <summary>
        /// The stream handlers pass true only for the Connected status.
        /// </summary>
        public void SetStreamingTextureToPanel(bool isStreaming)
        {

        }

        public void SetStreamingCamera(Camera streamingCamera)
        {
        }
    }
}
