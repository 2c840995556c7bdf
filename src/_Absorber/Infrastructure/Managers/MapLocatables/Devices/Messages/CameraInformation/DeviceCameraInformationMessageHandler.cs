/*
 * Converts a camera-information protocol message into a NetworkedCameraInformation struct by
 * copying nine fields, from camera model and mode through both fields of view and video format to
 * the laser distance. MessageType ties the handler to the camera-information message id.
 */
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using _Absorber.OsProto;
using Absorber.Protocol;
using Google.Protobuf;
using Unity.Netcode;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.CameraInformation
{
    public class DeviceCameraInformationMessageHandler : DeviceMessageHandler
    {
        public override MessageId MessageType => MessageId.OsprotoCameraInformation;

        /// <summary>
        /// Any other message type makes cameraInformation null and throws.
        /// </summary>
        protected override INetworkSerializable MessageProcessor(IMessage msg)
        {
            // The protocol type is fully qualified because inside this namespace the bare name
            // CameraInformation would resolve to the namespace segment rather than the message
            // class.
            var cameraInformation = msg as global::Absorber.Protocol.CameraInformation;
            // Each field is copied as is, with no range or consistency checks.
            return new NetworkedCameraInformation
            {
                cameraModel = cameraInformation.CameraModel,
                cameraMode = cameraInformation.CameraMode,
                displayType = cameraInformation.DisplayType,
                horizontalFov = cameraInformation.HorizontalFov,
                verticalFov = cameraInformation.VerticalFov,
                videoFormat = cameraInformation.VideoFormat,
                videoWidth = cameraInformation.VideoWidth,
                videoHeight = cameraInformation.VideoHeight,
                laserDistance = cameraInformation.LaserDistance
            };
        }
    }
}
