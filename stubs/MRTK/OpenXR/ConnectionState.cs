// Stand-in for Microsoft.MixedReality.OpenXR.Remoting.ConnectionState: state of the remoting connection.
namespace Microsoft.MixedReality.OpenXR.Remoting
{
    public enum ConnectionState
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
    }
}
