// Stand-in for Unity.Netcode.RpcTargetUse (Netcode for GameObjects): whether an RpcTarget is kept or used once.
namespace Unity.Netcode
{
    public enum RpcTargetUse
    {
        Temp,
        Persistent
    }
}
