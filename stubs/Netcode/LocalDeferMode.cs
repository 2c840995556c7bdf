// Stand-in for Unity.Netcode.LocalDeferMode (Netcode for GameObjects): whether a local [Rpc] call is deferred (here calls always run at once).
namespace Unity.Netcode
{
    public enum LocalDeferMode
    {
        Default,
        Defer,
        SendImmediate
    }
}
