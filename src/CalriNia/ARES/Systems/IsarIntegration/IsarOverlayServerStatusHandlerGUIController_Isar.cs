/*
 * Controller for the server status panel. It caches status entries, server name, IP addresses and
 * port so they can be applied whether they arrive before or after the panel exists. The setters
 * store each value and push it to the panel only when the panel is present. CreatePanelObjects and
 * InitializePanel replay the cached values into the panel, and InitializePanel then asks for the
 * current connection state.
 */
using System.Collections.ObjectModel;
using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverLayServerStatusHandlerGUIController_Isar : IsarOverLayPanelHandlerGUIController, IIsarOverlayServerStatusHandlerGUIController
    {
        private IsarOverlayServerStatusHandlerActions _serverStatusActions;
        private IsarOverlayServerStatusHandlerGUIProfile _serverStatusProfile;
        private ReadOnlyCollection<ConnectionStatusPanelContainer> _statusInformationPanel;
        private ReadOnlyCollection<IPAddressIdentificationContainer> _ipAddressContainer;
        private string _serverName;
        /// <summary>
        /// This default port is used until UpdateIPAddresses supplies one. For example, with no
        /// update, SetIPAddresses receives 9999.
        /// </summary>
        private int _ipAddressPort = 9999;

        private IsarOverlayServerStatusHandlerPanel _serverStatusHandlerPanel
            => (IsarOverlayServerStatusHandlerPanel)Panel;

        public IsarOverLayServerStatusHandlerGUIController_Isar(IsarOverlayServerStatusHandlerGUIProfile profile, IsarOverlayServerStatusHandlerActions actions) : base(profile, actions)
        {
            _serverStatusActions = actions;
            _serverStatusProfile = profile;
        }

        protected override void InitializePanel()
        {
            _serverStatusHandlerPanel.Initialize(_serverStatusProfile, _serverStatusActions);
            _serverStatusHandlerPanel.SetServerName(_serverName);
            // Because the call is null-conditional, no state is requested when
            // RequestConnectionState is not set.
            _serverStatusActions.RequestConnectionState?.Invoke();
        }

        protected override void CreatePanelObjects()
        {
            // This passes whatever InitializeConnectionStatusInformation stored, which is null if
            // that method has not run yet.
            _serverStatusHandlerPanel.InitializeStatusPanel(_statusInformationPanel);
            _serverStatusHandlerPanel.SetIPAddresses(_ipAddressContainer, _ipAddressPort);
        }

        /// <summary>
        /// Only stores the entries, which reach the panel on the next CreatePanelObjects.
        /// </summary>
        public void InitializeConnectionStatusInformation(ReadOnlyCollection<ConnectionStatusPanelContainer> statusInformationPanel)
        {
            _statusInformationPanel = statusInformationPanel;
        }

        public void SetConnectionStatus(IsarConnectionStatus status, System.Version clientAppVersion)
        {
            // The panel check makes status updates that arrive before the panel exists do nothing,
            // and they are not cached.
            if (_serverStatusHandlerPanel)
            {
                _serverStatusHandlerPanel.SetConnectionStatus(status, clientAppVersion);
            }
        }

        public void SetQrCodeTextureAndText(Texture2D texture, string ipAddress)
        {
            // This calls the panel directly, so it must only be used once the panel exists.
            _serverStatusHandlerPanel.SetQrCodeTextureAndText(texture, ipAddress);
        }

        public void UpdateIPAddresses(ReadOnlyCollection<IPAddressIdentificationContainer> ipAddresses, int ipAddressesPort)
        {
            _ipAddressContainer = ipAddresses;
            // The values are stored first so that the next CreatePanelObjects applies them, even
            // when no panel exists yet.
            _ipAddressPort = ipAddressesPort;

            if (_serverStatusHandlerPanel)
            {
                _serverStatusHandlerPanel.SetIPAddresses(ipAddresses, ipAddressesPort);
            }
        }

        public void SetSignalingName(string serverName)
        {
            // Cached so that InitializePanel can apply the name to a panel created later.
            _serverName = serverName;
            if (_serverStatusHandlerPanel)
            {
                _serverStatusHandlerPanel.SetServerName(_serverName);
            }
        }
    }
}
