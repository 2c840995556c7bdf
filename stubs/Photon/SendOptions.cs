// Stand-in for ExitGames.Client.Photon.SendOptions (Photon): delivery options of a raised event.
namespace ExitGames.Client.Photon
{
    public struct SendOptions
    {
        public static readonly SendOptions SendReliable = new SendOptions { Reliability = true };

        public static readonly SendOptions SendUnreliable = new SendOptions { Reliability = false };

        public DeliveryMode DeliveryMode;
        public bool Encrypt;
        public byte Channel;

        public bool Reliability
        {
            get => DeliveryMode == DeliveryMode.Reliable;
            set => DeliveryMode = value ? DeliveryMode.Reliable : DeliveryMode.Unreliable;
        }
    }
}
