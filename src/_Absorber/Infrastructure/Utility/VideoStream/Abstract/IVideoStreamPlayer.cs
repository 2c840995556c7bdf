using System;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;

namespace _Absorber.Infrastructure.Utility.VideoStream.Abstract
{
    /// <summary>
    /// A media player for a locatable's network video stream (the AVPro players, the video window).
    /// </summary>
    public interface IVideoStreamPlayer
    {
        /// <summary>
        /// Player states. The players and their listeners name the same state in several ways
        /// (Play, Playing and Running; Pause and Paused), so those names share one value.
        /// </summary>
        public enum StreamStates
        {
            Stopped,
            Playing,
            Paused,
            Error,
            Offline,
            Play = Playing,
            Running = Playing,
            Pause = Paused
        }

        Action<StreamStates> OnStreamStateChange { get; set; }
        bool IsPlaying { get; }
        bool IsPlayerPlaying { get; }
        bool IsStalled { get; }
        float AudioVolume { get; set; }
        bool AudioMute { get; set; }
        UniversalMapLocatable Owner { get; }
        NetworkVideoStreamInformation StreamInformation { get; }

        void InitVideoStreamer(UniversalMapLocatable owner);
        void SetStreamInformation(NetworkVideoStreamInformation streamInformation, bool muteOnStart = true);
        void PlayStream();
        void PauseStream();
        void UnpauseStream();
        void StopStream();
        void ShowPlayer();
        void HidePlayer();
    }
}
