/*
 * Turns protobuf Position messages into NetworkLocation values for the device. If the active map
 * reports an ellipsoid at init, the geoid undulation at each message's latitude and longitude is
 * added to its altitude; otherwise the offset stays zero.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.GeoidHeightsDotNet;
using _Absorber.Core.Network.Primatives;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Unity.Netcode;
using ZLogger;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Position
{
    [AbsLog]
    public partial class DevicePositionMessageHandler : DeviceMessageHandler
    {
        public override global::Absorber.Protocol.MessageId MessageType => global::Absorber.Protocol.MessageId.OsprotoPosition;

        public override void InitMessageHandler(UnityDevice unityDevice)
        {
            base.InitMessageHandler(unityDevice);
            // Read once per init, so a change of map takes effect only on the next
            // InitMessageHandler call.
            _useGeodeticOffset = ActiveMap.Current.IsMapEllipsoid;
            _sampledMsl = default;
        }

        public override void OnReset()
        {
            base.OnReset();
            // Clearing the sample keeps an old offset from being added after a reset.
            _sampledMsl = default;
        }

        protected override INetworkSerializable MessageProcessor(IMessage msg)
        {
            if (msg is not global::Absorber.Protocol.Position position)
            {
                Logger.ZLogWarning($"Could not parse IMessage into a Position message!");
                // Early exit if cannot parse
                // A message of the wrong type produces the default location, and the receiver
                // ignores that value.
                return default(NetworkLocation);
            }

            if (_useGeodeticOffset)
            {
                // Sampled for every message because the offset depends on position.
                _sampledMsl = GeoidHeights.Undulation(position.Latitude, position.Longitude);
            }


            // For example, an altitude of 100 with a sampled offset of 30 gives 130, narrowed to
            // float; with the offset turned off it stays 100.
            return new NetworkLocation()
            {
                Latitude = position.Latitude,
                Longitude = position.Longitude,
                Altitude = (float)(position.Altitude + _sampledMsl)
            };
        }

        private double _sampledMsl;
        private bool _useGeodeticOffset;
    }
}
