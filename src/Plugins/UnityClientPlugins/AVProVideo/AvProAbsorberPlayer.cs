/*
 * Wraps an AVPro MediaPlayer as an IVideoStreamPlayer and keeps its own IsPlaying flag in step
 * with play, pause, stop and error events. InitVideoStreamer should run first, because it resets
 * the stored stream info and registers the component on its owner. SetStreamInformation rescales
 * the render canvas from the stream's resolution. When the URI changes, it also stops the old
 * stream, opens the new one and schedules mute and position resets that wait for the media to
 * open. State changes go out through OnStreamStateChange, and both pausing and stopping are
 * reported as Paused.
 */
using System.Threading;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Utility.VideoStream.Abstract;
using _Absorber.Core.Utility.Extensions;

using Cysharp.Threading.Tasks;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using ErrorCode = RenderHeads.Media.AVProVideo.ErrorCode;
using MediaPlayer = RenderHeads.Media.AVProVideo.MediaPlayer;
using NetworkVideoStreamInformation = _Absorber.Core.Devices.Messages.MessageStructs.NetworkVideoStreamInformation;

namespace Plugins.UnityClientPlugins.AVProVideo
{
    public class AvProAbsorberPlayer : MonoBehaviour, IVideoStreamPlayer
    {
        [SerializeField] private bool setSize;
        [SerializeField] private bool resetPosition; //runs through a second time to reset position after the resize has completed. This is a temp work around until we got an actual resize event
        /// <summary>
        /// Height scale for the render canvas when setSize is on; the width is this times the
        /// aspect ratio.
        /// </summary>
        [SerializeField] private float size;

        [SerializeField] private MediaPlayer _mediaPlayer; //Have to use AV Pro for now as Unity Video Streaming lags MASSIVELY
        [SerializeField] private Transform  _streamRenderCanvas; //this is the parent of the local player Unity canvas we must resize!
        [SerializeField] private Transform  _playerHolder;

        /// <summary>
        /// Used by GetMediaPath only when the stream info's URI turns into an empty string.
        /// </summary>
        [SerializeField] private string defaultUri = "rtsp://127.0.0.1:8554/mystream";
        /// <summary>
        /// SetStreamInformation replaces this with a source linked to destroyCancellationToken, so
        /// destroying the object cancels it and ReloadStream then does nothing.
        /// </summary>
        private                  CancellationTokenSource _reconnectToken = new();

        NetworkVideoStreamInformation _currentStreamInfo;

        /// <summary>
        /// Stays 1 until SetStreamInformation sees setSize on and both resolutions above zero.
        /// </summary>
        [System.NonSerialized] float _aspectRatio = 1f;

        #region --- Getters and Setters ---
        public System.Action<IVideoStreamPlayer.StreamStates> OnStreamStateChange { get; set; }
        /// <summary>
        /// This class's own flag, set by the control methods and the error handler; it can differ
        /// from IsPlayerPlaying, which asks the media player directly.
        /// </summary>
        public bool                        IsPlaying           { get; private set; }

        public bool IsPlayerPlaying => _mediaPlayer.MediaOpened;

        public float AudioVolume
        {
            get => _mediaPlayer.AudioVolume;
            set => _mediaPlayer.AudioVolume = value;
        }

        public bool AudioMute
        {
            get => _mediaPlayer.AudioMuted;
            set => _mediaPlayer.AudioMuted = value;
        }

        /// <summary>
        /// Checks for null before reading Info, so it reports false rather than throwing when no
        /// player or info exists.
        /// </summary>
        public bool                    IsStalled             => _mediaPlayer != null && _mediaPlayer.Info != null && _mediaPlayer.Info.IsPlaybackStalled();

        public UniversalMapLocatable Owner { get; set; }

        public NetworkVideoStreamInformation StreamInformation => _currentStreamInfo;
        #endregion

        public void Awake()
        {
            // Replaces any player assigned in the inspector with the MediaPlayer on this same
            // GameObject.
            _mediaPlayer = GetComponent<MediaPlayer>();
        }

        public void InitVideoStreamer(UniversalMapLocatable owner)
        {
            _currentStreamInfo = new NetworkVideoStreamInformation();

            Owner = owner;
            // Registers this only when the owner has no IVideoStreamPlayer yet, so an earlier
            // registration is kept.
            if (!Owner.TryGetMapLocatableComponent<IVideoStreamPlayer>(out _))
            {
                Owner.RegisterMapLocatableComponent<IVideoStreamPlayer>(this);
            }
        }
        #region --- Video Control Methods ---
        /// <summary>
        /// Resumes the already opened media with Play, while PlayStream goes through ReloadStream
        /// and can reopen it.
        /// </summary>
        public void UnpauseStream()
        {
            if (IsPlaying)
            {
                return;
            }
            
            Debug.Log("Play");
            _mediaPlayer.Play();
            IsPlaying = true;

            OnStreamStateChange?.Invoke(IVideoStreamPlayer.StreamStates.Running);
        }

        public void PauseStream()
        {
            if (!IsPlaying)
            {
                return;
            }
            Debug.Log("Pause");
            _mediaPlayer.Pause();
            IsPlaying = false;
            
            OnStreamStateChange?.Invoke(IVideoStreamPlayer.StreamStates.Paused);
        }

        /// <summary>
        /// Sets IsPlaying and raises Running even when ReloadStream returns early without opening
        /// anything.
        /// </summary>
        public void PlayStream()
        {
            if (IsPlaying)
            {
                return;
            }

            Debug.Log("Play");
            ReloadStream();
            IsPlaying = true;

            OnStreamStateChange?.Invoke(IVideoStreamPlayer.StreamStates.Running);
        }

        /// <summary>
        /// Closes the media as well as stopping it, so only PlayStream, which can reopen, brings it
        /// back; UnpauseStream would not.
        /// </summary>
        public void StopStream()
        {
            if (!IsPlaying)
            {
                return;
            }
            Debug.Log("Stop");
            _mediaPlayer.Stop();
            _mediaPlayer.CloseMedia();
            IsPlaying = false;

            OnStreamStateChange?.Invoke(IVideoStreamPlayer.StreamStates.Paused);
        }

        public void HidePlayer()
        {
            StopStream();

            _playerHolder.gameObject.SetActive(false);
        }

        /// <summary>
        /// Works in the reverse order of HidePlayer: it activates the holder first, then starts the
        /// stream.
        /// </summary>
        public void ShowPlayer()
        {
            _playerHolder.gameObject.SetActive(true);

            PlayStream();
        }

        #endregion

        #region --- Mapping ---
        public void SetStreamInformation(NetworkVideoStreamInformation streamInformation, bool muteOnStart = true)
        {
            // Identical info is ignored, so repeated calls with the same data cause neither a
            // rescale nor a reopen.
            if (_currentStreamInfo.Equals(streamInformation))
            {
                return;
            }

            // True whenever the URI is unchanged, whatever other fields differ.
            bool onlySizeChanged = _currentStreamInfo.VideoStreamUri == streamInformation.VideoStreamUri;

            _currentStreamInfo = streamInformation;
            if (setSize && streamInformation.HorizontalResolution > 0
                        && streamInformation.VerticalResolution   > 0)
            {
                _aspectRatio = streamInformation.HorizontalResolution / streamInformation.VerticalResolution;

                // For example, an aspect ratio of 2 with size 3 gives a scale of (6, 3, 1).
                _streamRenderCanvas.localScale = new Vector3(size * _aspectRatio, size, 1);
            }

            // The reopen below runs only when the URI has changed.
            if (onlySizeChanged)
            {
                return;
            }

            StopStream();
            // Cancels the previous token before replacing it, so only the newest one is checked by
            // ReloadStream.
            _reconnectToken?.Cancel();
            _reconnectToken = CancellationTokenSource.CreateLinkedTokenSource(base.destroyCancellationToken);

            MediaPath mediaPath = GetMediaPath(_currentStreamInfo);
            // The open is not awaited, so the lines below run before the media has opened.
            AsyncUtils.RunOnMainThread(() => _mediaPlayer.OpenMedia(mediaPath).AsUniTask().Forget());

            // Marks the stream as playing without raising OnStreamStateChange.
            IsPlaying = true;

            if (muteOnStart)
            {
                MuteAfterDelay(true, destroyCancellationToken).Forget();
            }

            if (resetPosition)
            {
                ResetPositionAfterDelay(destroyCancellationToken).Forget(); //Still need this because the anchors don't seem to play nice with dynamic sizing
            }
        }

        /// <summary>
        /// Waits for MediaOpened and then one more frame, so the mute is applied to an open stream;
        /// destroying the object cancels the wait.
        /// </summary>
        private async UniTaskVoid MuteAfterDelay(bool isMuted, CancellationToken token)
        {
            await UniTask.WaitUntil(() => _mediaPlayer.MediaOpened, cancellationToken: token);
            await UniTask.NextFrame(token);
            if (token.IsCancellationRequested)
            {
                return;
            }
            _mediaPlayer.AudioMuted = true; //We set it false then true before actually setting the muted state as AVProVideo has a bug with muting immediately
            _mediaPlayer.AudioMuted = false;
            _mediaPlayer.AudioMuted = isMuted;
        }

        private async UniTaskVoid ResetPositionAfterDelay(CancellationToken token)
        {
            await UniTask.WaitUntil(() => _mediaPlayer.MediaOpened, cancellationToken: token);
            await UniTask.NextFrame(token);
            if (token.IsCancellationRequested)
            {
                return;
            }
            _playerHolder.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }

        /// <summary>
        /// Handles AVPro media events despite its name. On FirstFrameReady and Unstalled it
        /// reapplies the mute state the player has at that moment. On Error it closes the media.
        /// Other defined event types are ignored, and only values outside the enum throw.
        /// </summary>
        public void OnStreamError(MediaPlayer player, MediaPlayerEvent.EventType type, ErrorCode code)
        {
            switch (type)
            {
                case MediaPlayerEvent.EventType.FirstFrameReady:
                    MuteAfterDelay(player.AudioMuted, destroyCancellationToken).Forget();
                    break;
                case MediaPlayerEvent.EventType.Error:
                    Debug.LogError($"VideoStream Error detected! ErrorCode: {code}");
                    
                    // The stream is closed on error and reported as StopStream reports it, so
                    // PlayStream reopens it.
                    player.CloseMedia();
                    IsPlaying = false;
                    OnStreamStateChange?.Invoke(IVideoStreamPlayer.StreamStates.Paused);
                    break;
                case MediaPlayerEvent.EventType.Unstalled:
                    MuteAfterDelay(player.AudioMuted, destroyCancellationToken).Forget();
                    break;
                default:
                    if (!System.Enum.IsDefined(typeof(MediaPlayerEvent.EventType), type))
                    {
                        throw new System.ArgumentOutOfRangeException(nameof(type), type, null);
                    }
                    break;
            }
        }

        /// <summary>
        /// Closes the media without raising a state change.
        /// </summary>
        private void OnDestroy()
        {
            IsPlaying = false;
            _mediaPlayer.CloseMedia();
        }

        private void ReloadStream()
        {
            // Returns only once the current token is cancelled, which for a linked token means the
            // object is being destroyed.
            if (_reconnectToken == null || _reconnectToken.IsCancellationRequested)
            {
                return;
            }

            Debug.Log("Reload");
            // Opens the media only if it is not already open, so an open stream is left untouched.
            if (!_mediaPlayer.MediaOpened)
            {
                AsyncUtils.RunOnMainThread(() => _mediaPlayer.OpenMedia(GetMediaPath(_currentStreamInfo)).AsUniTask().Forget());
            }

            if (resetPosition)
            {
                ResetPositionAfterDelay(destroyCancellationToken).Forget(); //Still need this because the anchors don't seem to play nice with dynamic sizing
            }
        }

        /// <summary>
        /// Builds an absolute path or URL from the stored URI's string form.
        /// </summary>
        private MediaPath GetMediaPath(NetworkVideoStreamInformation streamInfo)
        {
            string uriString = streamInfo.VideoStreamUri.ToString();

            //Fall back to the default stream when no Uri is given
            if (string.IsNullOrEmpty(uriString))
            {
                uriString = defaultUri;
            }

            return new MediaPath(uriString, MediaPathType.AbsolutePathOrURL);
        }
        #endregion
    }
}
