// Stand-in for Unity.Netcode.RpcReceiveParams (Netcode for GameObjects): who sent a universal [Rpc].
namespace Unity.Netcode
{
    public struct RpcReceiveParams
    {
        public ulong SenderClientId;
    }
}
