// Stand-in for ExitGames.Client.Photon.DeliveryMode (Photon): how an event is sent.
namespace ExitGames.Client.Photon
{
    public enum DeliveryMode
    {
        Unreliable,
        Reliable,
        UnreliableUnsequenced,
        ReliableUnsequenced
    }
}
