// Stand-in for Unity.Netcode.RpcSendParams (Netcode for GameObjects): where a universal [Rpc] goes.
namespace Unity.Netcode
{
    public struct RpcSendParams
    {
        public BaseRpcTarget Target;
        public LocalDeferMode LocalDeferMode;

        public static implicit operator RpcSendParams(BaseRpcTarget target) => new RpcSendParams { Target = target };

        public static implicit operator RpcSendParams(LocalDeferMode deferMode) => new RpcSendParams { LocalDeferMode = deferMode };
    }
}
