// Stand-in for Unity.Netcode.LocalDeferMode (Netcode for GameObjects): whether a local [Rpc] call is deferred to the next frame.
namespace Unity.Netcode
{
    public enum LocalDeferMode
    {
        Default,
        Defer,
        SendImmediate
    }
}
