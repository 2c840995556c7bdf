/*
 * Holds the last known video stream information and a settable callback for stream state changes.
 */
using _Absorber.Core.Devices.Messages.MessageStructs;

namespace _Absorber.Infrastructure.Utility.VideoStream.Abstract
{
    public class DeviceStreamInfo
    {
        NetworkVideoStreamInformation _lastKnownInfo = default;
        public System.Action<NetworkVideoStreamInformation> OnStreamStateChange { get; set; }
    }
}
