/*
 * Tab mediator for the XR live-stream panel. It builds its controller from the first GUI container
 * and supplies actions whose RequestToSetStreamingTexture reads the injected mediator's
 * ConnectionStatus. It passes true to the controller only when that status is Connected. It does
 * not subscribe to connection-change events, so the state is read only when the panel asks.
 */
using CalriNia.ARES.Systems.AppInitialization;
using CalriNia.VeldeLin.Core.GUI;
using Calrinia.RemixedReality.IsarStreaming;
using System.Linq;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarXROverlayLiveStreamHandler : IsarOverlayTabMediator, IIsarLiveStreamingHandler
    {
        /// <summary>
        /// Zenject field injection sets this, and it must be set before the XR controller's
        /// InitializePanel requests the streaming state.
        /// </summary>
        [Inject] private IsarPreparationMediator isarPreparationMediator;

        private IIsarOverlayLiveStreamHandlerGUIController _liveStreamGuiController;
        private IsarOverlayPanelHandlerGUIContainer _guiContainer;
        private RenderTexture _streamingTexture;

        protected override IIsarOverlayPanelHandlerGUIController GUIElementGUIController => _liveStreamGuiController;

        protected override void InitializeSelf()
        {
            _guiContainer = _GUIContainers.First();
            IsarOverlayLiveStreamHandlerActions actions = default;

            base.InitializeGuiParameters<IsarOverlayPanelHandlerGUIContainer, IsarOverlayLiveStreamHandlerActions, IIsarOverlayLiveStreamHandlerGUIController>(_guiContainer, out _guiContainer, out actions, out _liveStreamGuiController, false);
        }

        public override CalriNiaGUIActions SetGuiActions()
        {
            return new IsarOverlayLiveStreamHandlerActions()
            {
                RequestToSetStreamingTexture = SetStreamingTexture,
                CloseGUI = CloseGUI
            };
        }

        public void SetStreamingCamera(Camera streamingCamera)
        {
            // Null or destroyed cameras are ignored, and the XR controller makes the profile's
            // RenderTexture the target of any camera it receives.
            if (streamingCamera)
            {
                _liveStreamGuiController?.SetStreamingCamera(streamingCamera);
            }
        }
        private void SetStreamingTexture(IsarConnectionStatus status)
        {
            // For example, Connected passes true, and Disconnected or any other status passes
            // false.
            _liveStreamGuiController?.SetStreamingTextureToPanel(status == IsarConnectionStatus.Connected);
        }

        private void SetStreamingTexture()
        {
            SetStreamingTexture(isarPreparationMediator.ConnectionStatus);
        }
    }
}
