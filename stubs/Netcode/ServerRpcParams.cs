// Stand-in for Unity.Netcode.ServerRpcParams (Netcode for GameObjects): parameters of a ServerRpc; a local call comes from the local client (id 0 on a host).
namespace Unity.Netcode
{
    public struct ServerRpcParams
    {
        public ServerRpcSendParams Send;
        public ServerRpcReceiveParams Receive;
    }
}
