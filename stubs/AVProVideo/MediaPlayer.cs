// Stand-in for AVPro Video's RenderHeads.Media.AVProVideo.MediaPlayer (video playback plug-in): no video decoder exists here, so opening media fails with LoadFailed.
using System.Threading.Tasks;
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public class MediaPlayer : MonoBehaviour
    {
        private sealed class NoMediaInfo : IMediaInfo
        {
            public bool IsPlaybackStalled() => false;
        }

        [SerializeField] private MediaPlayerEvent _events = new MediaPlayerEvent();
        private readonly IMediaInfo _info = new NoMediaInfo();

        public MediaPlayerEvent Events => _events ??= new MediaPlayerEvent();

        public bool AudioMuted { get; set; }
        public float AudioVolume { get; set; } = 1f;

        public MediaPath MediaPath { get; private set; }

        /// <summary>True once media has been opened; it never is without a decoder.</summary>
        public bool MediaOpened { get; private set; }

        public IMediaInfo Info => _info;

        /// <summary>Tries to open the media. With no decoder the open fails: an Error event with LoadFailed, then false.</summary>
        public Task<bool> OpenMedia(MediaPath path, bool autoPlay = true)
        {
            MediaPath = path;
            MediaOpened = false;
            Events.Invoke(this, MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed);
            return Task.FromResult(false);
        }

        public void CloseMedia()
        {
            if (MediaPath != null) Events.Invoke(this, MediaPlayerEvent.EventType.Closing, ErrorCode.None);
            MediaPath = null;
            MediaOpened = false;
        }

        public void Play()
        {
        }

        public void Pause()
        {
        }

        public void Stop()
        {
        }
    }
}
