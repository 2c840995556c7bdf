// Stand-in for Unity.Netcode.RpcDelivery (Netcode for GameObjects): RPC delivery guarantee (local calls always arrive).
namespace Unity.Netcode
{
    public enum RpcDelivery
    {
        Reliable = 0,
        Unreliable
    }
}
