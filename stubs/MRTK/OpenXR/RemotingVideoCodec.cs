// Stand-in for Microsoft.MixedReality.OpenXR.Remoting.RemotingVideoCodec: video codec of a remoting session.
namespace Microsoft.MixedReality.OpenXR.Remoting
{
    public enum RemotingVideoCodec
    {
        Auto = 0,
        H265 = 1,
        H264 = 2,
    }
}
