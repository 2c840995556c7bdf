using System.Collections.ObjectModel;
using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    /// <summary>
    /// GUI controller of the server status tab: connection state, QR code and the local addresses.
    /// </summary>
    public interface IIsarOverlayServerStatusHandlerGUIController : IIsarOverlayPanelHandlerGUIController
    {
        void InitializeConnectionStatusInformation(ReadOnlyCollection<ConnectionStatusPanelContainer> statusInformationPanel);
        void SetConnectionStatus(IsarConnectionStatus status, System.Version clientAppVersion);
        void SetQrCodeTextureAndText(Texture2D texture, string ipAddress);
        void UpdateIPAddresses(ReadOnlyCollection<IPAddressIdentificationContainer> ipAddresses, int ipAddressesPort);
    }
}
