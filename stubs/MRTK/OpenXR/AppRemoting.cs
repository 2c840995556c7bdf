// Stand-in for Microsoft.MixedReality.OpenXR.Remoting.AppRemoting: there is no Holographic Remoting player to reach here (and no
// network call is made), so a connection attempt ends disconnected with HandshakeUnreachable.
namespace Microsoft.MixedReality.OpenXR.Remoting
{
    public static class AppRemoting
    {
        private static ConnectionState state = ConnectionState.Disconnected;
        private static DisconnectReason reason = DisconnectReason.None;

        public static void StartConnectingToPlayer(RemotingConnectConfiguration configuration)
        {
            state = ConnectionState.Connecting;
            reason = DisconnectReason.None;
        }

        public static void Disconnect()
        {
            state = ConnectionState.Disconnected;
            reason = DisconnectReason.DisconnectRequest;
        }

        public static bool TryGetConnectionState(out ConnectionState connectionState, out DisconnectReason disconnectReason)
        {
            if (state == ConnectionState.Connecting)
            {
                state = ConnectionState.Disconnected;
                reason = DisconnectReason.HandshakeUnreachable;
            }

            connectionState = state;
            disconnectReason = reason;
            return true;
        }
    }
}
