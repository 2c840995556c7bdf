using System.Collections.ObjectModel;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    /// <summary>
    /// GUI controller of the connections tab: the pairing QR code and the local addresses.
    /// </summary>
    public interface IIsarOverlayConnectionsQRCodeHandlerGUIController : IIsarOverlayPanelHandlerGUIController
    {
        void SetQRCodeTexture(UnityEngine.Texture2D texture);
        void UpdateIPAddresses(ReadOnlyCollection<IPAddressIdentificationContainer> ipAddresses, int ipAddressesPort);
    }
}
