/*
 * Acts as the GUI controller for the connections QR code tab. It keeps the latest IP address list
 * and port, pushes them to the panel's dropdown when the panel is built or when they are updated,
 * and forwards QR code textures to the panel's image. The port is 9999 until UpdateIPAddresses
 * supplies one.
 */
using System.Collections.ObjectModel;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayConnectionsQRCodeGUIController_Isar : IsarOverLayPanelHandlerGUIController, IIsarOverlayConnectionsQRCodeHandlerGUIController
    {
        private IsarOverlayConnectionsQRCodeHandlerActions _connectionsQrCodeHandlerActions;
        private IsarOverlayConnectionsQRCodeHandlerGUIProfile _connectionsQrCodeHandlerGUIProfile;
        
        private ReadOnlyCollection<IPAddressIdentificationContainer> _ipAddressContainer;

        /// <summary>
        /// Casts the base panel and throws InvalidCastException if the profile supplies another
        /// panel type.
        /// </summary>
        private IsarOverlayConnectionsQRCodeHandlerPanel _connectionQRPanel => (IsarOverlayConnectionsQRCodeHandlerPanel)Panel;
        private int _ipAddressPort = 9999;

        public IsarOverlayConnectionsQRCodeGUIController_Isar(IsarOverlayConnectionsQRCodeHandlerGUIProfile profile,
            IsarOverlayConnectionsQRCodeHandlerActions actions) : base(profile, actions)
        {
            _connectionsQrCodeHandlerActions = actions;
            _connectionsQrCodeHandlerGUIProfile = profile;
        }

        protected override void InitializePanel()
        {
            _connectionQRPanel.Initialize(_connectionsQrCodeHandlerGUIProfile, _connectionsQrCodeHandlerActions);
        }

        protected override void CreatePanelObjects()
        {
            // Pushes whatever list and port were last stored. A null or empty list leaves the
            // dropdown unchanged.
            _connectionQRPanel.SetIPAddresses(_ipAddressContainer, _ipAddressPort);
        }

        public void SetQRCodeTexture(UnityEngine.Texture2D texture)
        {
            _connectionQRPanel.SetQRCodeTexture(texture);
        }

        public void UpdateIPAddresses(ReadOnlyCollection<IPAddressIdentificationContainer> ipAddresses, int ipAddressesPort)
        {
            _ipAddressContainer = ipAddresses;
            _ipAddressPort = ipAddressesPort;
            // Unity's bool conversion is false for an unassigned or destroyed panel. In that case
            // the values wait for CreatePanelObjects.
            if (_connectionQRPanel)
            {
                _connectionQRPanel.SetIPAddresses(_ipAddressContainer, _ipAddressPort);
            }
        }
    }
}
