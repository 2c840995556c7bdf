/*
 * Controller that connects the depth-buffer profile and actions to its panel. The base constructor
 * receives both, and InitializePanel passes them to the panel so the toggle reports its changes.
 * SetDepthBufferActiveStateToToggle forwards a stored state to the toggle.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayDepthBufferHandlerGUIController_Isar : IsarOverLayPanelHandlerGUIController, IIsarOverlayDepthBufferHandlerGUIController
    {
        private IsarOverlayDepthBufferHandlerActions _isarOverlayDepthBufferHandlerActions;
        private IsarOverlayDepthBufferHandlerGUIProfile _isarOverlayDepthBufferHandlerGUIProfile;
        
        /// <summary>
        /// Casts the base Panel to the depth-buffer panel type. A panel of any other
        /// IsarOverlayPanel type throws InvalidCastException.
        /// </summary>
        private IsarOverlayDepthBufferHandlerPanel _isarOverlayDepthBufferHandlerPanel
            => (IsarOverlayDepthBufferHandlerPanel)Panel;

        public IsarOverlayDepthBufferHandlerGUIController_Isar(IsarOverlayDepthBufferHandlerGUIProfile profile,
            IsarOverlayDepthBufferHandlerActions actions) : base(profile, actions)
        {
            _isarOverlayDepthBufferHandlerActions = actions;
            _isarOverlayDepthBufferHandlerGUIProfile = profile;
        }

        protected override void InitializePanel()
        {
            _isarOverlayDepthBufferHandlerPanel.Initialize(_isarOverlayDepthBufferHandlerGUIProfile, _isarOverlayDepthBufferHandlerActions);
        }

        protected override void CreatePanelObjects()
        {
        }

        public void SetDepthBufferActiveStateToToggle(bool value)
        {
            // Unity's boolean conversion skips an unassigned or destroyed panel, so calling this
            // before the GUI exists does nothing.
            if (Panel)
            {
                Panel.gameObject.GetComponent<IsarOverlayDepthBufferHandlerPanel>().SetDepthBufferActiveStateToToggle(value);
            }
        }
    }
}
