// Stand-in for AVPro Video's RenderHeads.Media.AVProVideo.IMediaInfo (video playback plug-in): facts about the open media.
namespace RenderHeads.Media.AVProVideo
{
    public interface IMediaInfo
    {
        bool IsPlaybackStalled();
    }
}
