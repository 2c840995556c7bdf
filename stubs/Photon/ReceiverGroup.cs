// Stand-in for Photon.Realtime.ReceiverGroup (Photon Realtime): receivers of a raised event.
namespace Photon.Realtime
{
    public enum ReceiverGroup : byte
    {
        Others = 0,
        All = 1,
        MasterClient = 2
    }
}
