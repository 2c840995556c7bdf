// Stand-in for AVPro Video's RenderHeads.Media.AVProVideo.MediaPlayerEvent (video playback plug-in): the player's event with its event types.
using UnityEngine.Events;

namespace RenderHeads.Media.AVProVideo
{
    [System.Serializable]
    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        /// <summary>
        /// Of these types, the MediaPlayer stub only ever raises Error and Closing.
        /// </summary>
        public enum EventType
        {
            MetaDataReady,
            ReadyToPlay,
            Started,
            FirstFrameReady,
            FinishedPlaying,
            Closing,
            Error,
            SubtitleChange,
            Stalled,
            Unstalled,
            ResolutionChanged,
            StartedSeeking,
            FinishedSeeking,
            StartedBuffering,
            FinishedBuffering,
            PropertiesChanged,
            PlaylistItemChanged,
            PlaylistFinished,
            TextTracksChanged,
            Paused,
            Unpaused
        }
    }
}
