/*
 * Tab mediator for the depth-buffer panel. It builds its GUI controller from the first configured
 * GUI container and gives the panel an actions object whose toggle callback records the chosen
 * state. Whenever the GUI opens, it pushes the stored state back onto the toggle, so the toggle
 * shows the last value the user picked.
 */
using CalriNia.VeldeLin.Core.GUI;
using System.Linq;
using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarDepthBufferHandler : IsarOverlayTabMediator
    {
        [SerializeField]
        private IsarOverlayWindowHandler _windowHandler;
        private IIsarOverlayDepthBufferHandlerGUIController _GUIElementGUIController;
        private IsarOverlayPanelHandlerGUIContainer _guiContainer;
        /// <summary>
        /// Last value reported by the panel's toggle. It is false until the user changes it, and
        /// OpenGUI re-applies it to the toggle.
        /// </summary>
        private bool _isDepthEnabled;

        protected override IIsarOverlayPanelHandlerGUIController GUIElementGUIController => _GUIElementGUIController;

        protected override void InitializeSelf()
        {
            // First() throws InvalidOperationException when no GUI container is configured.
            _guiContainer = _GUIContainers.First();
            IsarOverlayDepthBufferHandlerActions actions = default;

            base.InitializeGuiParameters<IsarOverlayPanelHandlerGUIContainer, IsarOverlayDepthBufferHandlerActions, IIsarOverlayDepthBufferHandlerGUIController>(_guiContainer, out _guiContainer, out actions, out _GUIElementGUIController, false);
        }

        public override void OpenGUI()
        {
            base.OpenGUI();

            // This runs after base.OpenGUI, and the controller ignores it when its Panel is not
            // set.
            _GUIElementGUIController.SetDepthBufferActiveStateToToggle(_isDepthEnabled);
        }

        public override CalriNiaGUIActions SetGuiActions()
        {
            // CloseGUI is the inherited method, and OnEnableDepthBuffer is raised from the
            // toggle's onValueChanged.
            return new IsarOverlayDepthBufferHandlerActions()
            {
                OnEnableDepthBuffer = EnableDepthBuffer,
                CloseGUI = CloseGUI
            };
        }

        private void EnableDepthBuffer(bool value)
        {
            _isDepthEnabled = value;
        }
    }
}
