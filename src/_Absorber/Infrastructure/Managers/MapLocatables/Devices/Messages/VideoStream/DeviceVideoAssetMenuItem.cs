/*
 * Backs a device's play/pause video button in an asset menu. It mirrors the attached video stream
 * player's state into the button's text, sprite and enabled state, and turns button presses into
 * play or stop requests. SetVideoStreamer subscribes to the player's state events, and each Play,
 * Pause or Error event rewrites ItemName and ItemSprite and raises OnButtonUpdated with flags
 * saying what to refresh. Init must run for presses to reach OnToggle. When the player sits on an
 * object with a VideoStreamNetworkController, play and stop go through that controller instead of
 * the player.
 */
using System;
using System.Runtime.CompilerServices;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Utility.VideoStream.Abstract;
using _Absorber.Infrastructure.Utility.VideoStream.Impl;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Doozy.Runtime.Signals;
using Plugins.Doozy.Runtime.SignalUtility;
using UnityEngine;
using ZLogger;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.VideoStream
{
    [AbsLog]
    public partial class DeviceVideoAssetMenuItem : IAssetMenuItem, IKillableComponent
    {
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<DeviceVideoAssetMenuItem>);

        private const string PlayVideoString = "Play Video";
        private const string PauseVideoString = "Pause Video";
        private const string VideoErrorString = "Error In Video";

        private Sprite _playSprite = null;
        private Sprite _pauseSprite = null;
        private Sprite _errorSprite = null;

        private UniversalDevice _owner = null;
        /// <summary>
        /// True only while the last reported stream state was Play; Pause and Error both leave it
        /// false.
        /// </summary>
        private bool _internalState = false;
        private IVideoStreamPlayer _videoStreamer = null;

        /// <summary>
        /// Taken from the streamer's own GameObject. It stays null for streamers that are not
        /// MonoBehaviours, or when no controller is attached.
        /// </summary>
        private VideoStreamNetworkController _networkController;

        private readonly SignalProcessor<StreamId.MapLocatables, bool>
            _toggleUIVideo = new (StreamId.MapLocatables.ToggleUIVideo);

        public Action<bool> OnTogglePressed { get; private set; } = null;
        public IAssetMenuItem.UpdateButtonEvent OnButtonUpdated { get; set; } = null;

        public string ItemName { get; private set; } = PlayVideoString;
        public Sprite ItemSprite { get; private set; } = null;

        public bool UiVideoStreamState { get; private set; } = false;

        public bool IsToggleEnabled => true;

        public bool GetCurrentState()
        {
            return _internalState;
        }

        public void SetSprites(Sprite playSprite, Sprite pauseSprite, Sprite errorSprite)
        {
            _playSprite = playSprite;
            _pauseSprite = pauseSprite;
            _errorSprite = errorSprite;
        }

        /// <summary>
        /// The player's current state is applied right away, before subscribing, so the button is
        /// correct without waiting for the next state event. The streamer must not be null.
        /// </summary>
        public void SetVideoStreamer(IVideoStreamPlayer streamer)
        {
            _videoStreamer = streamer;
            
            OnStreamStateChange(_videoStreamer.IsPlaying
                ? IVideoStreamPlayer.StreamStates.Play
                : IVideoStreamPlayer.StreamStates.Pause);
            
            _videoStreamer.OnStreamStateChange += OnStreamStateChange;

            if (_videoStreamer is MonoBehaviour streamerBehaviour &&
                streamerBehaviour.TryGetComponent(out VideoStreamNetworkController networkController))
            {
                _networkController = networkController;
            }
        }

        public void Init(string itemName, Sprite sprite, UniversalMapLocatable owner)
        {
            // Owners that are not devices are rejected after logging, which leaves OnTogglePressed
            // null, so presses do nothing.
            if (owner is not UniversalDevice device)
            {
                Logger.ZLogError(
                    $"Device Video Menu Item was added to a non device!");
                return;
            }

            ItemName = itemName;
            ItemSprite = sprite;
            _owner = device;

            OnTogglePressed += OnToggle;
            _toggleUIVideo.DataReceived += OnUIVideoToggle;
        }

        private void OnUIVideoToggle(bool state)
        {
            UiVideoStreamState = state;
        }

        private void OnStreamStateChange(IVideoStreamPlayer.StreamStates obj)
        {
            // Error counts as not playing, the same as Pause.
            _internalState = obj == IVideoStreamPlayer.StreamStates.Play;

            switch (obj)
            {
                case IVideoStreamPlayer.StreamStates.Play:
                    SetStatePlay();
                    break;
                case IVideoStreamPlayer.StreamStates.Pause:
                    SetStatePaused();
                    break;
                case IVideoStreamPlayer.StreamStates.Error:
                    SetStateError();
                    break;
                default:
                    // Any state other than Play, Pause or Error throws instead of leaving the
                    // button unchanged.
                    throw new ArgumentOutOfRangeException(nameof(obj), obj, null);
            }
        }

        private void OnToggle(bool state)
        {
            // The press is acknowledged with Off before any checks, so the toggle visual resets
            // even when the request is then ignored. The bool argument is never read.
            OnButtonUpdated?.Invoke(this, IAssetMenuItem.ButtonUpdateValueType.Off);

            if (_videoStreamer == null)
            {
                return;
            }

            // A mismatch means the player changed state without a matching state event having
            // arrived yet. The press is ignored rather than guessing which way to toggle.
            if (_internalState != _videoStreamer.IsPlaying)
            {
                return;
            }

            // Not playing means this press asks to play. With a network controller, the request
            // goes through it and the local player is not called directly.
            if (!_internalState)
            {
                if (_networkController != null)
                {
                    _networkController.NetworkPlayStream();
                    return;
                }

                _videoStreamer.PlayStream();
                return;
            }

            // Playing means this press asks to stop, again preferring the network controller.
            if (_networkController != null)
            {
                _networkController.NetworkStopStream();
                return;
            }

            _videoStreamer.StopStream();
        }

        private void SetStatePaused()
        {
            ItemName = PlayVideoString;
            ItemSprite = _playSprite;

            OnButtonUpdated?.Invoke(this,
                IAssetMenuItem.ButtonUpdateValueType.Off | IAssetMenuItem.ButtonUpdateValueType.Text |
                IAssetMenuItem.ButtonUpdateValueType.Sprite);
        }

        private void SetStatePlay()
        {
            ItemName = PauseVideoString;
            ItemSprite = _pauseSprite;

            OnButtonUpdated?.Invoke(this,
                IAssetMenuItem.ButtonUpdateValueType.Off | IAssetMenuItem.ButtonUpdateValueType.Text |
                IAssetMenuItem.ButtonUpdateValueType.Sprite);
        }

        /// <summary>
        /// Unlike play and pause, the error state also disables the button; only SetHasErrorState
        /// sends SetEnabled again.
        /// </summary>
        private void SetStateError()
        {
            ItemName = VideoErrorString;
            ItemSprite = _errorSprite;
            OnButtonUpdated?.Invoke(this,
                IAssetMenuItem.ButtonUpdateValueType.Off |
                IAssetMenuItem.ButtonUpdateValueType.SetDisabled | IAssetMenuItem.ButtonUpdateValueType.Text | IAssetMenuItem.ButtonUpdateValueType.Sprite);
        }

        /// <summary>
        /// A missing streamer is treated like an error. Otherwise the button is re-enabled, and its
        /// text and sprite are restored from the player's live IsPlaying, while _internalState
        /// keeps the value from the last state event.
        /// </summary>
        public void SetHasErrorState(bool hasError)
        {
            if (hasError || _videoStreamer == null)
            {
                SetStateError();
                return;
            }

            OnButtonUpdated?.Invoke(this, IAssetMenuItem.ButtonUpdateValueType.SetEnabled);

            if (_videoStreamer.IsPlaying)
            {
                SetStatePlay();
            }
            else
            {
                SetStatePaused();
            }
        }

        /// <summary>
        /// The stream is loaded into the UI only when turning on and a network controller exists.
        /// The flag is recorded either way, and the ToggleUIVideo signal can also overwrite it.
        /// </summary>
        public void ToggleUIVideoStream(bool state)
        {
            if (state && _networkController != null)
            {
                _networkController.LoadVideoStreamToUI();
            }
            UiVideoStreamState = state;
        }
    }
}
