// Stand-in for Photon.Realtime.ErrorInfo (Photon Realtime): an error reported by the server.
namespace Photon.Realtime
{
    public class ErrorInfo
    {
        public readonly string Info;

        public ErrorInfo(string info)
        {
            Info = info;
        }

        public override string ToString() => $"ErrorInfo: {Info}";
    }
}
