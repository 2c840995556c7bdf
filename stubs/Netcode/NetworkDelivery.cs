// Stand-in for Unity.Netcode.NetworkDelivery (Netcode for GameObjects): message delivery mode (local delivery is always reliable and ordered).
namespace Unity.Netcode
{
    public enum NetworkDelivery
    {
        Unreliable,
        UnreliableSequenced,
        Reliable,
        ReliableSequenced,
        ReliableFragmentedSequenced
    }
}
