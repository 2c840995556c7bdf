/*
 * Defines a player for one network video stream that is tied to a map locatable. InitVideoStreamer
 * and SetStreamInformation supply the owner and the stream, and PlayStream, StopStream and
 * OnStreamError drive it. The properties expose the current owner, stream and play state, and
 * OnStreamStateChange reports play and pause changes to whoever assigned it.
 */
using System;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;

namespace _Absorber.Infrastructure.Utility.VideoStream.Abstract
{
    /// <summary>
    /// A networked video stream shown beside a map locatable (gimbal camera panel, mock panel).
    /// </summary>
    public interface IVideoStreamer
    {
        public enum StreamStates
        {
            Play,
            Pause
        }

        UniversalMapLocatable Owner { get; }
        NetworkVideoStreamInformation StreamInformation { get; }
        bool IsPlaying { get; }
        Action<StreamStates> OnStreamStateChange { get; set; }

        void InitVideoStreamer(UniversalMapLocatable owner);
        void SetStreamInformation(NetworkVideoStreamInformation streamInformation);
        void PlayStream();
        void StopStream();
        void OnStreamError(string errorCode);
    }
}
