// Stand-in for Microsoft.MixedReality.OpenXR.Remoting.DisconnectReason: why a remoting connection ended.
namespace Microsoft.MixedReality.OpenXR.Remoting
{
    public enum DisconnectReason
    {
        None = 0,
        Unknown = 1,
        HandshakeUnreachable = 5,
        HandshakeConnectionFailed = 6,
        ConnectionLost = 21,
        DisconnectRequest = 23,
    }
}
