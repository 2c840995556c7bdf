// Stand-in for AVPro Video's RenderHeads.Media.AVProVideo.ErrorCode (video playback plug-in): why media could not be played.
namespace RenderHeads.Media.AVProVideo
{
    public enum ErrorCode
    {
        None = 0,
        LoadFailed = 100,
        DecodeFailed = 200
    }
}
