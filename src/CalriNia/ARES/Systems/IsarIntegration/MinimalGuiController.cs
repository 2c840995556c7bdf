/*
 * Controller built on the base profile and actions types, so any IsarOverlayPanelHandlerGUIProfile
 * can drive it. InitializePanel passes both to a MinimalOverlayPanel, which only stores them.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class MinimalGuiController : IsarOverLayPanelHandlerGUIController, IMinimalIsarOverlayHandlerGUIController
    {
        private IsarOverlayPanelHandlerActions _isarOverlayHandlerActions;
        private IsarOverlayPanelHandlerGUIProfile _isarOverlayHandlerGUIProfile;

        /// <summary>
        /// Casts the base Panel to MinimalOverlayPanel, and a panel of another type throws
        /// InvalidCastException.
        /// </summary>
        private MinimalOverlayPanel _isarOverlayDepthBufferHandlerPanel => (MinimalOverlayPanel)Panel;

        public MinimalGuiController(IsarOverlayPanelHandlerGUIProfile profile, IsarOverlayPanelHandlerActions actions) : base(profile, actions)
        {
            _isarOverlayHandlerActions = actions;
            _isarOverlayHandlerGUIProfile = profile;
        }

        protected override void InitializePanel()
        {
            _isarOverlayDepthBufferHandlerPanel.Initialize(_isarOverlayHandlerGUIProfile, _isarOverlayHandlerActions);
        }

        protected override void CreatePanelObjects()
        {
            
        }
    }
}
