/*
 * Wraps an AVPro MediaPlayer as a video player for a map locatable owner, with frames shown
 * through the texture of a ResolveToRenderTexture. SetStreamInformation picks the stream address
 * and opens it. PlayStream, PauseStream and StopStream drive the player, keep IsPlaying in step
 * and raise OnStreamStateChange on each change. Opening runs asynchronously, and each OpenMedia
 * call cancels the previous one through _openMediaSource, so only the latest request sets
 * IsPlaying and reports Playing or Offline. OnStreamError reacts to player events and closes the
 * media on errors so a later PlayStream reopens it, and pending work is tied to the component's
 * destroy token.
 */
using System;
using System.Threading;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Utility.VideoStream.Abstract;
using Microsoft.Extensions.Logging;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using Cysharp.Threading.Tasks;
using Object = UnityEngine.Object;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Plugins.UnityClientPlugins.AVProVideo.Extensions
{
    [AbsLog]
    public class AvProUiToolkitPlayer : MonoBehaviour, IUIVideoPlayer
    {
        [SerializeField]
        private string defaultUri = "rtsp://127.0.0.1:8554/mystream";

        [SerializeField] private MediaPlayer mediaPlayer;
        [SerializeField] private ResolveToRenderTexture renderResolver;
        private NetworkVideoStreamInformation _currentStreamInfo;

        /// <summary>
        /// Gates ReloadStream: PlayStream may reopen or resume media only while this source is
        /// uncancelled. SetStreamInformation replaces it with one linked to the destroy token, so
        /// after destruction ReloadStream does nothing.
        /// </summary>
        private CancellationTokenSource _reconnectToken = new();
        /// <summary>
        /// Owned by OpenMedia, which cancels and replaces it on every call, so an earlier open that
        /// is still awaiting stops before it touches IsPlaying or raises an event.
        /// </summary>
        private CancellationTokenSource _openMediaSource = new();

        public Action<IVideoStreamPlayer.StreamStates> OnStreamStateChange { get; set; }
        public bool IsPlaying { get; private set; }

        public RenderTexture VideoTexture => renderResolver.TargetTexture;
        public bool IsPlayerPlaying => mediaPlayer.MediaOpened;

        public float AudioVolume
        {
            get => mediaPlayer.AudioVolume;
            set => mediaPlayer.AudioVolume = value;
        }

        public bool AudioMute
        {
            get => mediaPlayer.AudioMuted;
            set => mediaPlayer.AudioMuted = value;
        }

        /// <summary>
        /// Returns false instead of throwing when the player or its Info is not set.
        /// </summary>
        public bool IsStalled => mediaPlayer != null && mediaPlayer.Info != null && mediaPlayer.Info.IsPlaybackStalled();
        public UniversalMapLocatable Owner { get; private set; }

        public NetworkVideoStreamInformation StreamInformation => _currentStreamInfo;

        public void InitVideoStreamer(UniversalMapLocatable owner)
        {
            // Resetting to default makes the next SetStreamInformation see a change, unless that
            // call also passes the default value.
            _currentStreamInfo = default;
            Owner = owner;

            // Registers this player only when the owner has none yet, so a second init keeps the
            // existing registration.
            if (!Owner.TryGetMapLocatableComponent(out IVideoStreamPlayer _))
            {
                Owner.RegisterMapLocatableComponent((IVideoStreamPlayer)this);
            }
        }

        public void UnpauseStream()
        {
            if (IsPlaying) return;

            mediaPlayer.Play();
            IsPlaying = true;
            OnStreamStateChange?.Invoke(IVideoStreamPlayer.StreamStates.Playing);
        }

        public void PauseStream()
        {
            if (!IsPlaying) return;

            mediaPlayer.Pause();
            IsPlaying = false;
            OnStreamStateChange?.Invoke(IVideoStreamPlayer.StreamStates.Paused);
        }

        public void PlayStream()
        {
            if (IsPlaying) return;

            // IsPlaying is set and Playing reported at once, before any asynchronous open
            // finishes; OpenMedia later overwrites IsPlaying with the load result and reports
            // Playing again or Offline.
            ReloadStream();

            IsPlaying = true;
            OnStreamStateChange?.Invoke(IVideoStreamPlayer.StreamStates.Playing);
        }

        public void StopStream()
        {
            if (!IsPlaying) return;

            // Closing as well as stopping makes a later PlayStream go through OpenMedia rather
            // than just Play, because ReloadStream checks MediaOpened.
            mediaPlayer.Stop();
            mediaPlayer.CloseMedia();
            IsPlaying = false;
            OnStreamStateChange?.Invoke(IVideoStreamPlayer.StreamStates.Paused);
        }

        public void HidePlayer()
        {
            StopStream();
        }

        public void ShowPlayer()
        {
            PlayStream();
        }

        public void SetStreamInformation(NetworkVideoStreamInformation streamInformation, bool muteOnStart = true)
        {
            if (_currentStreamInfo.Equals(streamInformation)) return;

            var sameUri = _currentStreamInfo.VideoStreamUri == streamInformation.VideoStreamUri;
            _currentStreamInfo = streamInformation;

            // If only metadata changed and the media is already open, skip reopen
            if (sameUri) return;
            
            // StopStream acts only while IsPlaying, so an already stopped player is simply opened
            // below.
            StopStream();

            // Cancelling the old gate does not stop an open in progress; that is handled by
            // OpenMedia's own source.
            _reconnectToken?.Cancel();
            _reconnectToken = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);

            var mediaPath = GetMediaPath(_currentStreamInfo);

            // The open runs on the destroy token rather than _reconnectToken. The mute waits for
            // MediaOpened, so it applies once some media has opened.
            OpenMedia(mediaPath, destroyCancellationToken).Forget();
            if (muteOnStart)
                MuteAfterDelay(true, destroyCancellationToken).Forget();
        }

        private async UniTaskVoid OpenMedia(MediaPath mediaPath, CancellationToken token)
        {
            _openMediaSource.Cancel();
            _openMediaSource = CancellationTokenSource.CreateLinkedTokenSource(token);
            var compoundToken = _openMediaSource.Token;

            // Unity and player calls run on the main thread, and the switch ends this task if the
            // token is already cancelled.
            await UniTask.SwitchToMainThread(compoundToken);

            if (compoundToken.IsCancellationRequested) return;

            var isLoaded = await mediaPlayer.OpenMedia(mediaPath).AsUniTask().AttachExternalCancellation(compoundToken);
            
            // Checked again after the await, because a newer OpenMedia call or destruction may
            // have cancelled this one during loading, and its result is then dropped.
            if (compoundToken.IsCancellationRequested) return;

            IsPlaying = isLoaded;

            OnStreamStateChange?.Invoke(isLoaded ? IVideoStreamPlayer.StreamStates.Playing : IVideoStreamPlayer.StreamStates.Offline);

            // On a failed load, a created texture is cleared to transparent. The previously active
            // render texture is restored afterwards, so other rendering is left as it was.
            if (!isLoaded && VideoTexture.IsCreated())
            {
                // Clear the render texture
                var active = RenderTexture.active;
                RenderTexture.active = VideoTexture;
                GL.Clear(true, true, Color.clear);
                RenderTexture.active = active;
            }
        }
        
        private async UniTaskVoid MuteAfterDelay(bool isMuted, CancellationToken token)
        {
            // Waits for MediaOpened and then one more frame before touching the mute state.
            // Destruction cancels the wait.
            await UniTask.WaitUntil(() => mediaPlayer.MediaOpened, cancellationToken: token);
            await UniTask.NextFrame(token);
            if (token.IsCancellationRequested) return;

            // Because the values cycle through true, false and then the target, the final
            // assignment always follows a change of value, whatever state the player was in.
            mediaPlayer.AudioMuted = true;
            mediaPlayer.AudioMuted = false;
            mediaPlayer.AudioMuted = isMuted;
        }

        public void OnStreamError(MediaPlayer player, MediaPlayerEvent.EventType type, ErrorCode code)
        {
            switch (type)
            {
                case MediaPlayerEvent.EventType.FirstFrameReady:
                    // Re-applies the player's current mute state once the first frame is ready.
                    MuteAfterDelay(player.AudioMuted, destroyCancellationToken).Forget();
                    break;
                case MediaPlayerEvent.EventType.Error:
                    Debug.LogError($"VideoStream Error detected! ErrorCode: {code}");
                    player.CloseMedia();
                    // Closed as StopStream closes it, and reported the same way, so PlayStream
                    // reopens it.
                    IsPlaying = false;
                    OnStreamStateChange?.Invoke(IVideoStreamPlayer.StreamStates.Paused);
                    break;
                case MediaPlayerEvent.EventType.Unstalled:
                    MuteAfterDelay(player.AudioMuted, destroyCancellationToken).Forget();
                    break;
                // Closing blanks the texture to black, unlike the transparent clear after a failed
                // open.
                case MediaPlayerEvent.EventType.Closing:
                    ClearRenderData();
                    break;
                case MediaPlayerEvent.EventType.MetaDataReady:
                case MediaPlayerEvent.EventType.ReadyToPlay:
                case MediaPlayerEvent.EventType.Started:
                case MediaPlayerEvent.EventType.FinishedPlaying:
                case MediaPlayerEvent.EventType.SubtitleChange:
                case MediaPlayerEvent.EventType.Stalled:
                case MediaPlayerEvent.EventType.ResolutionChanged:
                case MediaPlayerEvent.EventType.StartedSeeking:
                case MediaPlayerEvent.EventType.FinishedSeeking:
                case MediaPlayerEvent.EventType.StartedBuffering:
                case MediaPlayerEvent.EventType.FinishedBuffering:
                case MediaPlayerEvent.EventType.PropertiesChanged:
                case MediaPlayerEvent.EventType.PlaylistItemChanged:
                case MediaPlayerEvent.EventType.PlaylistFinished:
                case MediaPlayerEvent.EventType.TextTracksChanged:
                case MediaPlayerEvent.EventType.Paused:
                case MediaPlayerEvent.EventType.Unpaused:
                    break;
                // Any event type not listed above throws ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        private void OnDestroy()
        {
            // Listeners get a final Paused before they are dropped, so no later state change
            // reaches them through this property. Pending async work ends through the destroy
            // token.
            IsPlaying = false;
            OnStreamStateChange?.Invoke(IVideoStreamPlayer.StreamStates.Paused);
            OnStreamStateChange = null;
            mediaPlayer.CloseMedia();
        }

        private void ReloadStream()
        {
            // Does nothing once the gate is cancelled, which happens on destruction after
            // SetStreamInformation has linked it.
            if (_reconnectToken == null || _reconnectToken.IsCancellationRequested)
                return;

            // Reopens the current stream when no media is open; otherwise it resumes the open
            // media.
            if (!mediaPlayer.MediaOpened)
                OpenMedia(GetMediaPath(_currentStreamInfo), destroyCancellationToken).Forget();
            else
                mediaPlayer.Play();
        }

        private MediaPath GetMediaPath(NetworkVideoStreamInformation streamInfo)
        {
            var fulluri = streamInfo.VideoStreamUri.ToString();
            // An empty address string falls back to the serialized defaultUri.
            if (string.IsNullOrEmpty(fulluri)) fulluri = defaultUri;
            return new MediaPath(fulluri, MediaPathType.AbsolutePathOrURL);
        }

        private void ClearRenderData()
        {
            var videoTexture = renderResolver.TargetTexture;
            var active = RenderTexture.active;
            RenderTexture.active = videoTexture;
            GL.Clear(true, true, Color.black);
            RenderTexture.active = active;
        }

        #region Boilerplate
        /// <summary>
        /// The logger is created lazily on first use.
        /// </summary>
        static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<AvProUiToolkitPlayer>());


        static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// At subsystem registration, a logger that was already created is discarded and replaced
        /// by a fresh Lazy, so the next access builds a new one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (!_loggerLazy.IsValueCreated) return;
            _loggerLazy = new(ZLog.GetLogger<AvProUiToolkitPlayer>);
        }
        #endregion
    }
}
