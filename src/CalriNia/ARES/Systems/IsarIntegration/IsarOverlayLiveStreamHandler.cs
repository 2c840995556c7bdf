/*
 * Tab mediator for the live-stream panel. It builds its controller from the first GUI container
 * and subscribes to the preparation mediator's connection events. It turns each connection status
 * into a boolean streaming flag for the controller. The panel side can also pull the current state
 * through RequestToSetStreamingTexture, which reads ConnectionStatus from the injected mediator. A
 * non-null camera passed to SetStreamingCamera is forwarded to the controller.
 */
using CalriNia.ARES.Systems.AppInitialization;
using CalriNia.VeldeLin.Core.GUI;
using Calrinia.RemixedReality.IsarStreaming;
using System.Linq;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayLiveStreamHandler : IsarOverlayTabMediator, IIsarLiveStreamingHandler
    {
        /// <summary>
        /// Zenject field injection sets this, and it must be set before InitializeSelf, which
        /// subscribes to it.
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
            // The subscription is made after the controller exists, so every event goes to a
            // controller that is already built.
            isarPreparationMediator.OnConnectionChanged += OnIsarConnectionChanged;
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
            // Unity's null check also rejects destroyed cameras.
            if (streamingCamera)
            {
                _liveStreamGuiController?.SetStreamingCamera(streamingCamera);
            }
        }

        private void OnIsarConnectionChanged(IsarConnectionStatus status)
        {
            SetStreamingTexture(status);
        }

        private void SetStreamingTexture(IsarConnectionStatus status)
        {
            // Only Connected counts as streaming. For example, Connected passes true, and any
            // other status passes false.
            _liveStreamGuiController?.SetStreamingTextureToPanel(status == IsarConnectionStatus.Connected);
        }

        /// <summary>
        /// This parameterless overload matches the Action type of RequestToSetStreamingTexture and
        /// reads the current status on demand.
        /// </summary>
        private void SetStreamingTexture()
        {
            SetStreamingTexture(isarPreparationMediator.ConnectionStatus);
        }
    }
}
