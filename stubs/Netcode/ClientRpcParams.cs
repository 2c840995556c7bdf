// Stand-in for Unity.Netcode.ClientRpcParams (Netcode for GameObjects): parameters of a ClientRpc.
namespace Unity.Netcode
{
    public struct ClientRpcParams
    {
        public ClientRpcSendParams Send;
        public ClientRpcReceiveParams Receive;
    }
}
