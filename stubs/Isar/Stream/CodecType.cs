// Stand-in for the Isar streaming SDK's Calrinia.Stream.CodecType (streaming SDK): the video codec of a stream.
namespace Calrinia.Stream
{
    public enum CodecType
    {
        H264,
        H265,
        AV1,
        VP8,
        VP9
    }
}
