// Stand-in for Photon.Realtime.RaiseEventOptions (Photon Realtime): who receives a raised event.
namespace Photon.Realtime
{
    public class RaiseEventOptions
    {
        public static readonly RaiseEventOptions Default = new RaiseEventOptions();

        public ReceiverGroup Receivers;
        public byte InterestGroup;
        public int[] TargetActors;
    }
}
