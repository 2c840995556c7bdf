// Stand-in for Unity.Netcode.ServerRpcSendParams (Netcode for GameObjects): send options of a ServerRpc (none).
namespace Unity.Netcode
{
    public struct ServerRpcSendParams
    {
    }
}
