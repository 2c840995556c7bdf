// Stand-in for Unity.Netcode.SendTo (Netcode for GameObjects): default targets of an [Rpc].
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
