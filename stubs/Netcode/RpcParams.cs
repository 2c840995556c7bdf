// Stand-in for Unity.Netcode.RpcParams (Netcode for GameObjects): send target and sender of a universal [Rpc].
namespace Unity.Netcode
{
    public struct RpcParams
    {
        public RpcSendParams Send;
        public RpcReceiveParams Receive;

        public static implicit operator RpcParams(RpcSendParams send) => new RpcParams { Send = send };

        public static implicit operator RpcParams(BaseRpcTarget target) => new RpcParams { Send = new RpcSendParams { Target = target } };

        public static implicit operator RpcParams(LocalDeferMode deferMode) => new RpcParams { Send = new RpcSendParams { LocalDeferMode = deferMode } };

        public static implicit operator RpcParams(RpcReceiveParams receive) => new RpcParams { Receive = receive };
    }
}
