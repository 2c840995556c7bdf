using Unity.Netcode;

namespace _Absorber.Core.Network
{
    /// <summary>
    /// Sends a written buffer as a Netcode unnamed message through the active NetworkManager.
    /// The receivers tell messages apart by the header the sender wrote first. Without a running
    /// NetworkManager nothing is sent.
    /// </summary>
    public static class NetworkUnnamedMessageUtils
    {
        public static void SendMessageToServer(FastBufferWriter writer, NetworkDelivery delivery = NetworkDelivery.ReliableSequenced)
        {
            SendMessageToTarget(NetworkManager.ServerClientId, writer, delivery);
        }

        public static void SendMessageToTarget(ulong clientId, FastBufferWriter writer, NetworkDelivery delivery = NetworkDelivery.ReliableSequenced)
        {
            var manager = NetworkManager.Singleton;
            if (manager == null || manager.CustomMessagingManager == null)
                return;

            manager.CustomMessagingManager.SendUnnamedMessage(clientId, writer, delivery);
        }
    }
}
