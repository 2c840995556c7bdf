// Stand-in for Unity.Netcode.ClientRpcReceiveParams (Netcode for GameObjects): receive side of a ClientRpc (nothing to report).
namespace Unity.Netcode
{
    public struct ClientRpcReceiveParams
    {
    }
}
