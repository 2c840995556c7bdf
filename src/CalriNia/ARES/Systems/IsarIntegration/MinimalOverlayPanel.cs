/*
 * Panel with no controls of its own. Initialize only keeps the profile and actions passed in by
 * MinimalGuiController.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class MinimalOverlayPanel : IsarOverlayPanel
    {
        private IsarOverlayPanelHandlerGUIProfile _profile;
        private IsarOverlayPanelHandlerActions _actions;

        public void Initialize(IsarOverlayPanelHandlerGUIProfile profile, IsarOverlayPanelHandlerActions actions)
        {
            _profile = profile;
            _actions = actions;
        }
    }
}
