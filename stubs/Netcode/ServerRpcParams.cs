// Stand-in for Unity.Netcode.ServerRpcParams (Netcode for GameObjects): parameters of a ServerRpc; the receiving server fills in the sender.
namespace Unity.Netcode
{
    public struct ServerRpcParams
    {
        public ServerRpcSendParams Send;
        public ServerRpcReceiveParams Receive;
    }
}
