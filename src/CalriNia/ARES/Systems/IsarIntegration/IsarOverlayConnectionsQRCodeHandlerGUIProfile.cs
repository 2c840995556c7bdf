/*
 * Profile asset for the connections QR code tab. It holds the panel the base GUI controller uses,
 * and can be created from the Unity asset menu.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Isar Integration/Isar Overlay ConnectionsQRCode Handler GUI Profile", fileName = "IsarOverlayConnectionsQRCodeHandlerGUIProfile", order = 9)]
    public class IsarOverlayConnectionsQRCodeHandlerGUIProfile : IsarOverlayPanelHandlerGUIProfile
    {
        [SerializeField]
        private IsarOverlayPanel _panel;

        /// <summary>
        /// Exposes the inspector-assigned panel. The QR controller casts it to
        /// IsarOverlayConnectionsQRCodeHandlerPanel.
        /// </summary>
        public override IsarOverlayPanel Panel => _panel;
    }
}
