/*
 * Controller that casts its base Panel to the exit panel. In InitializePanel it hands that panel
 * the profile and actions, which binds the exit button to OnExit.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayExitHandlerGUIController_Isar : IsarOverLayPanelHandlerGUIController, IIsarOverlayExitHandlerGUIController
    {
        private IsarOverlayExitHandlerActions _isarOverlayExitHandlerActions;
        private IsarOverlayExitHandlerGUIProfile _isarOverlayExitHandlerGUIProfile;

        /// <summary>
        /// A profile that references a different panel type makes this cast throw
        /// InvalidCastException.
        /// </summary>
        private IsarOverlayExitHandlerPanel _isarOverlayExitHandlerPanel => (IsarOverlayExitHandlerPanel)Panel;

        public IsarOverlayExitHandlerGUIController_Isar(IsarOverlayExitHandlerGUIProfile profile, IsarOverlayExitHandlerActions actions) : base(profile, actions)
        {
            _isarOverlayExitHandlerActions = actions;
            _isarOverlayExitHandlerGUIProfile = profile;
        }

        protected override void InitializePanel()
        {
            _isarOverlayExitHandlerPanel.Initialize(_isarOverlayExitHandlerGUIProfile, _isarOverlayExitHandlerActions);
        }

        protected override void CreatePanelObjects()
        {
            
        }
    }
}
