// Stand-in for Unity.Netcode.SendTo (Netcode for GameObjects): default targets of an [Rpc]; in one process every target is the local peer.
namespace Unity.Netcode
{
    public enum SendTo
    {
        Owner,
        NotOwner,
        Server,
        NotServer,
        Me,
        NotMe,
        Everyone,
        ClientsAndHost,
        Authority,
        NotAuthority,
        SpecifiedInParams
    }
}
