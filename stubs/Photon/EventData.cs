// Stand-in for ExitGames.Client.Photon.EventData (Photon): an event received from the room.
namespace ExitGames.Client.Photon
{
    public class EventData
    {
        public byte Code;

        public int Sender { get; set; } = -1;

        public object CustomData { get; set; }
    }
}
