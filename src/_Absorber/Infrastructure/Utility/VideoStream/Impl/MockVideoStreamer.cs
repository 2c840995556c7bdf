/*
 * Keeps play state and stream info locally, with no network sync, and reports each real play or
 * pause change through onPlayEvent or onPauseEvent and the OnStreamStateChange callback.
 * InitVideoStreamer sets the owner and anchors the panel to it; the play, stop and info methods do
 * not depend on it having run.
 */
using System;
using _Absorber.Core.Devices.Messages.MessageStructs;
using MessageStructs = _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using _Absorber.Infrastructure.Utility.VideoStream.Abstract;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using UnityEngine.Events;

namespace _Absorber.Infrastructure.Utility.VideoStream.Impl
{
    [AbsLog("")]
    public class MockVideoStreamer : MonoBehaviour, IVideoStreamer
    {
        private MessageStructs.NetworkVideoStreamInformation _currentData;
        public UniversalMapLocatable Owner { get; private set; }

        /// <summary>
        /// Returns whatever SetStreamInformation last stored, or a default struct before the first
        /// call.
        /// </summary>
        public MessageStructs.NetworkVideoStreamInformation StreamInformation => _currentData;
        public bool IsPlaying { get; private set; }

        public void OnStreamError(string errorCode)
        {
            // A null code is logged as an empty string.
            Logger.Warning(this, errorCode ?? "");
        }

        /// <summary>
        /// The owner must be non-null and have a blueprint, because both are read here.
        /// </summary>
        public void InitVideoStreamer(UniversalMapLocatable owner)
        {
            Owner = owner;
            // Needs a MatchPosition on the same object; the panel hangs 0.2 units above the owner.
            GetComponent<MatchPosition>().SetTarget(owner.RenderContainer.transform, (Vector3.up * 0.2f));
            Logger.Debug(this, $"Owner set to {Owner.baseBlueprint.BlueprintName}");
        }

        /// <summary>
        /// Shared by all instances and created on the first log call.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new (() => ZLog.GetLogger<MockVideoStreamer>());
        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Replaces a logger kept in statics from a previous play session when domain reload is
            // off.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<MockVideoStreamer>());
            }
        }
        
        public UnityEvent onPlayEvent = new ();
        public UnityEvent onPauseEvent = new ();
        
        /// <summary>
        /// Starts playing only this object: no other streamer is told to stop, so several of these
        /// can play at once.
        /// </summary>
        public void PlayStream()
        {
            Logger.Debug(this, "Play Stream Received");

            // Repeated play or stop calls are ignored, so the events fire only on a real state
            // change.
            if (IsPlaying)
            {
                return;
            }
            
            IsPlaying = true;
            onPlayEvent?.Invoke();
            OnStreamStateChange?.Invoke(IVideoStreamer.StreamStates.Play);
        }

        /// <summary>
        /// Unchanged info is skipped; a new value is stored and logged, but no event is raised for
        /// it.
        /// </summary>
        public void SetStreamInformation(MessageStructs.NetworkVideoStreamInformation streamInformation)
        {
            if (Equals(_currentData, streamInformation))
            {
                return;
            }

            _currentData = streamInformation;
            Logger.Debug(this, "Got new stream info!");
        }

        /// <summary>
        /// A stop before any play does nothing, because IsPlaying starts false.
        /// </summary>
        public void StopStream()
        {
            Logger.Debug(this, "Stop Stream Received");

            if (!IsPlaying)
            {
                return;
            }
            
            IsPlaying = false;
            onPauseEvent?.Invoke();
            OnStreamStateChange?.Invoke(IVideoStreamer.StreamStates.Pause);
        }

        /// <summary>
        /// Subscribers are never cleared here, so they stay attached for the object's whole
        /// lifetime.
        /// </summary>
        public Action<IVideoStreamer.StreamStates> OnStreamStateChange { get; set; }
    }
}
