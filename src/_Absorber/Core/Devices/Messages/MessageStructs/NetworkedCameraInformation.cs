using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Unity.Collections;
using Unity.Netcode;
using UnityNetcodePerformanceTools;

namespace _Absorber.Core.Devices.Messages.MessageStructs
{
    /// <summary>
    /// Camera details sent between players. Equality and hashing cover every serialized field, so
    /// two values compare equal only when every field matches exactly, including the doubles.
    /// </summary>
    public struct NetworkedCameraInformation : INetworkSerializable, IEquatable<NetworkedCameraInformation>
    {
        /// <summary>
        /// If this is 'Rendering', pairs with one of the models listed below.
        /// Otherwise, should be the name of the camera. This is also how the Absorber app
        /// disambiguates cameras if there are multiple connected
        /// </summary>
        public FixedString64Bytes cameraModel;

        // Possible modes;
        // 'Ulcnet' -> Ulcnet or GoPro thermal
        // 'PD' -> Photo/Video Day
        // 'PN' -> Photo/Video Night
        // 'Rendering'

        /// <summary>
        /// Display camera mode
        /// </summary>
        public FixedString64Bytes cameraMode;

        // Video Display Shader Types
        // 'Photo';
        // 'Ulnet';
        // 'ThermalRaw';
        // 'RenderingPhotogrammetry';
        // 'Render3D';
        /// <summary>
        /// Which shader should be used to process the incoming video
        /// Ex., drones will use green-hot on the ULCNET shader while gopro thermals should use Ironbow
        /// </summary>
        public FixedString64Bytes displayType;

        /// <summary>
        /// Field of View is CRITICAL to deal with lens distortions
        /// This video is eventually drawn to a 3D quad in-game, but it is placed
        /// in a CLIP->NDC coordinate system
        /// We must know FOV to convert all of our video into the [-1,1] coordinate space
        /// </summary>
        public double horizontalFov;
        public double verticalFov;

        // Video Formats
        // 'RTSP';
        // 'H.264';
        // 'MPEG';
        // 'RAW_420';
        // 'MJPEG';
        // 'YUV';
        // 'NONE';
        /// <summary>
        /// Some of the device cameras are raw Bayer -> YUV encodings, other are video-compatible. We need to know this to
        /// correctly encode the frames into a shader texture
        /// </summary>
        public FixedString64Bytes videoFormat;

        // Full resolution dimensions
        public int videoWidth;
        public int videoHeight;

        public double laserDistance;

        /// <summary>
        /// Field order here is the wire format. Reader and writer run this same sequence, so
        /// reordering, adding or removing a field breaks compatibility with peers built from the
        /// old order.
        /// </summary>
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref cameraModel);
            serializer.SerializeValue(ref cameraMode);
            serializer.SerializeValue(ref displayType);
            serializer.SerializeValue(ref horizontalFov);
            serializer.SerializeValue(ref verticalFov);
            serializer.SerializeValue(ref videoFormat);
            // The two dimensions go through NetcodeTypes rather than SerializeValue, so their
            // encoding is whatever that helper writes, not necessarily a plain four-byte int.
            NetcodeTypes.SerializeInt(serializer, ref videoWidth);
            NetcodeTypes.SerializeInt(serializer, ref videoHeight);
            serializer.SerializeValue(ref laserDistance);
        }

        /// <summary>
        /// Produces a record-style string, for example "NetworkedCameraInformation { cameraModel =
        /// X, ... laserDistance = 0 }".
        /// </summary>
        public override readonly string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("NetworkedCameraInformation");
            builder.Append(" { ");
            // PrintMembers always returns true, so the space before the closing brace is always
            // added.
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }

        private readonly bool PrintMembers(StringBuilder builder)
        {
            builder.Append("cameraModel = ").Append(cameraModel.ToString());
            builder.Append(", cameraMode = ").Append(cameraMode.ToString());
            builder.Append(", displayType = ").Append(displayType.ToString());
            // Doubles are formatted with the current culture, so the decimal separator in this
            // text can vary between machines.
            builder.Append(", horizontalFov = ").Append(horizontalFov.ToString());
            builder.Append(", verticalFov = ").Append(verticalFov.ToString());
            builder.Append(", videoFormat = ").Append(videoFormat.ToString());
            builder.Append(", videoWidth = ").Append(videoWidth.ToString());
            builder.Append(", videoHeight = ").Append(videoHeight.ToString());
            builder.Append(", laserDistance = ").Append(laserDistance.ToString());
            return true;
        }

        public static bool operator !=(NetworkedCameraInformation left, NetworkedCameraInformation right)
        {
            return !(left == right);
        }

        public static bool operator ==(NetworkedCameraInformation left, NetworkedCameraInformation right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Mixes each field's hash in the same order as Equals, which keeps equal values hashing
        /// alike. Unchecked lets the multiply wrap instead of throwing on overflow.
        /// </summary>
        public override readonly int GetHashCode()
        {
            const int multiplier = -1521134295;
            unchecked
            {
                var hash = EqualityComparer<FixedString64Bytes>.Default.GetHashCode(cameraModel);
                hash = hash * multiplier + EqualityComparer<FixedString64Bytes>.Default.GetHashCode(cameraMode);
                hash = hash * multiplier + EqualityComparer<FixedString64Bytes>.Default.GetHashCode(displayType);
                hash = hash * multiplier + EqualityComparer<double>.Default.GetHashCode(horizontalFov);
                hash = hash * multiplier + EqualityComparer<double>.Default.GetHashCode(verticalFov);
                hash = hash * multiplier + EqualityComparer<FixedString64Bytes>.Default.GetHashCode(videoFormat);
                hash = hash * multiplier + EqualityComparer<int>.Default.GetHashCode(videoWidth);
                hash = hash * multiplier + EqualityComparer<int>.Default.GetHashCode(videoHeight);
                hash = hash * multiplier + EqualityComparer<double>.Default.GetHashCode(laserDistance);
                return hash;
            }
        }

        public override readonly bool Equals(object obj)
        {
            return obj is NetworkedCameraInformation other && Equals(other);
        }

        /// <summary>
        /// Doubles compare with EqualityComparer, so NaN equals NaN here, unlike the == operator on
        /// double.
        /// </summary>
        public readonly bool Equals(NetworkedCameraInformation other)
        {
            return EqualityComparer<FixedString64Bytes>.Default.Equals(cameraModel, other.cameraModel)
                   && EqualityComparer<FixedString64Bytes>.Default.Equals(cameraMode, other.cameraMode)
                   && EqualityComparer<FixedString64Bytes>.Default.Equals(displayType, other.displayType)
                   && EqualityComparer<double>.Default.Equals(horizontalFov, other.horizontalFov)
                   && EqualityComparer<double>.Default.Equals(verticalFov, other.verticalFov)
                   && EqualityComparer<FixedString64Bytes>.Default.Equals(videoFormat, other.videoFormat)
                   && EqualityComparer<int>.Default.Equals(videoWidth, other.videoWidth)
                   && EqualityComparer<int>.Default.Equals(videoHeight, other.videoHeight)
                   && EqualityComparer<double>.Default.Equals(laserDistance, other.laserDistance);
        }
    }
}
