/*
 * Converts a video stream information protobuf into its networked struct, copying URI, stream id,
 * bitrate, frame rate and resolution. When ForceOffline is set, the host of an IPv4 URI is swapped
 * for the local video server's host.
 */
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using _Absorber.Settings.Raw;
using Absorber.Protocol;
using Google.Protobuf;
using Unity.Netcode;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.VideoStream
{
    public class DeviceVideoStreamInformationMessageHandler : DeviceMessageHandler
    {
        private bool _forceOffline = false;
        
        public override MessageId MessageType => MessageId.OsprotoVideoStreamInformation;

        /// <summary>
        /// The setting is read once in Start, so messages processed earlier use the default false,
        /// and later setting changes are not seen.
        /// </summary>
        public void Start()
        {
            _forceOffline = MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings.ServerSettings.ForceOffline;
        }

        protected override INetworkSerializable MessageProcessor(IMessage msg)
        {
            // Other message types yield null rather than throwing.
            if (msg is not VideoStreamInformation message)
            {
                return null;
            }

            var uri = message.Uri;

            if (_forceOffline && ValidationFunctions.IsValidIPV4Url(uri, out var uriComponents))
            {
                var currentHost = uriComponents.host;
                // Falls back to loopback when no video server path is configured.
                var mlxHost = DataPath.VideoServerPathUri?.Host ?? "127.0.0.1";

                // string.Replace swaps every occurrence of the host text, including any repeat of
                // it elsewhere in the URI.
                uri = uri.Replace(currentHost, mlxHost);
            }
            
            return new NetworkVideoStreamInformation
            {
                VideoStreamUri = uri,
                StreamId = message.StreamId,
                Bitrate = message.Bitrate,
                Framerate = message.FrameRate,
                VerticalResolution = message.VerticalResolution,
                HorizontalResolution = message.HorizontalResolution
            };
        }
    }
}
