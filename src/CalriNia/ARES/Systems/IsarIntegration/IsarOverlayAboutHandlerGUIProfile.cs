/*
 * Profile asset for the About tab. It holds the panel the base GUI controller uses, and can be
 * created from the Unity asset menu.
 */
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Isar Integration/Isar Overlay About Handler GUI Profile", fileName = "IsarOverlayAboutHandlerGUIProfile", order = 9)]
    public class IsarOverlayAboutHandlerGUIProfile : IsarOverlayPanelHandlerGUIProfile
    {
        [SerializeField]
        private IsarOverlayPanel _panel;

        /// <summary>
        /// Exposes the panel assigned in the inspector. The About controller casts it to
        /// IsarOverlayAboutHandlerPanel.
        /// </summary>
        public override IsarOverlayPanel Panel => _panel;
    }
}
