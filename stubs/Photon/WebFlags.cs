// Stand-in for Photon.Realtime.WebFlags (Photon Realtime): webhook options of an operation (unused here).
namespace Photon.Realtime
{
    public class WebFlags
    {
        public byte WebhookFlags;
    }
}
