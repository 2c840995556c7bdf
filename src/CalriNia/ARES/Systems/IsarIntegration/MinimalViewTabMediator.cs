/*
 * Tab mediator for a panel whose only action is closing. It builds its controller from the first
 * GUI container, reuses the depth-buffer actions type, and supplies just CloseGUI. OpenGUI and
 * UpdateIpAddressUi defer entirely to the base class.
 */
using CalriNia.VeldeLin.Core.GUI;
using System.Linq;
using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class MinimalViewTabMediator : IsarOverlayTabMediator
    {
        [SerializeField]
        private IsarOverlayWindowHandler _windowHandler;
        private IIsarOverlayPanelHandlerGUIController _GUIElementGUIController;
        private IsarOverlayPanelHandlerGUIContainer _guiContainer;
        protected override IIsarOverlayPanelHandlerGUIController GUIElementGUIController => _GUIElementGUIController;

        protected override void InitializeSelf()
        {
            _guiContainer = _GUIContainers.First();
            IsarOverlayDepthBufferHandlerActions actions = default;

            // The controller is requested only as the base panel controller interface, so no
            // depth-buffer toggle methods are used.
            base.InitializeGuiParameters<IsarOverlayPanelHandlerGUIContainer, IsarOverlayDepthBufferHandlerActions, IIsarOverlayPanelHandlerGUIController>(_guiContainer, out _guiContainer, out actions, out _GUIElementGUIController, false);
        }

        public override void OpenGUI()
        {
            base.OpenGUI();
        }

        public override CalriNiaGUIActions SetGuiActions()
        {
            // OnEnableDepthBuffer stays null here, so the panel's null-conditional invoke of it
            // does nothing.
            return new IsarOverlayDepthBufferHandlerActions()
            {
                CloseGUI = CloseGUI
            };
        }

        protected override void UpdateIpAddressUi()
        {
            base.UpdateIpAddressUi();
        }
    }
}
