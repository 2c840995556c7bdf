/*
 * Tab mediator for the exit panel. It builds its controller from the first GUI container and
 * supplies actions whose OnExit callback quits the application.
 */
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;
using System.Linq;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayExitHandler : IsarOverlayTabMediator
    {
        [SerializeField]
        private IsarOverlayWindowHandler _windowHandler;
        private IIsarOverlayExitHandlerGUIController _GUIElementGUIController;
        private IsarOverlayPanelHandlerGUIContainer _guiContainer;
        private IsarOverlayExitHandlerActions _actions;

        protected override IIsarOverlayPanelHandlerGUIController GUIElementGUIController => _GUIElementGUIController;

        protected override void InitializeSelf()
        {
            // First() throws InvalidOperationException when no GUI container is configured.
            _guiContainer = _GUIContainers.First();

            // _actions is filled from the out parameter rather than from SetGuiActions directly.
            base.InitializeGuiParameters<IsarOverlayPanelHandlerGUIContainer, IsarOverlayExitHandlerActions, IIsarOverlayExitHandlerGUIController>(_guiContainer, out _guiContainer, out _actions, out _GUIElementGUIController, false);
        }

        public override CalriNiaGUIActions SetGuiActions()
        {
            return new IsarOverlayExitHandlerActions()
            {
                CloseGUI = CloseGUI,
                OnExit = OnExit,
            };
        }

        private void OnExit()
        {
            // Application.Quit is ignored inside the Unity editor, and in a player build it ends
            // the application.
            Application.Quit();
        }
    }   
}
