using System;
using UnityEngine;
using Unity.Netcode;
using Unity.Collections;
using UnityNetcodePerformanceTools;


namespace _Absorber.Core.Devices.Messages.MessageStructs
{

    /// <summary>
    ///<para> Current consumption, Battery Voltage and remaining battery percentage</para>
    ///<para> Generated over LVSP-TMP-0063: NetworkBattery.xlsx </para>
    /// </summary>
    public record struct NetworkedBatteryStatus : INetworkSerializable
    {
        
        //size 15.5f;
        public float current;

        //size 15.5f;
        public float remainingPercentage;
        
        // size Variable (and too long for current needs)
        public FixedString32Bytes remainingTime;
        
        //size 19.5f;
        public float voltage;

        /// <summary>
        /// Generated over LVSP-TMP-0063: NetworkBattery.xlsx 
        /// </summary>
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            // Three floats are sent as halves, so precision is about three significant digits; a
            // voltage of 12.34 may arrive as 12.336.
            NetcodeTypes.SerializeFloatAsHalf(serializer, ref current);
            NetcodeTypes.SerializeFloatAsHalf(serializer, ref remainingPercentage);
            NetcodeTypes.SerializeFloatAsHalf(serializer, ref voltage);
            // Written after voltage even though it is declared before it, so reader and writer
            // must both keep this order.
            serializer.SerializeValue(ref remainingTime);
            
        }
    }



    /// <summary>
    ///This is a method to do the RPM Networking. At the DR SITE the motor RPM in the network was not able to achieve 30fps/60fps.
    ///It was expected that the system only to be used locally. We have found that if we have it to send out at 30 instead of the full 60 there was a massive performance improvement.
    ///The expectation is that the rendering should be at the FPS.
    /// </summary>
    public struct NetworkedMotorsRpm : INetworkSerializable
    {
        /// <summary>
        /// Eight separate fields keep the struct free of arrays, so it serializes to a fixed size
        /// of eight halves.
        /// </summary>
        public float Channel1, Channel2, Channel3, Channel4, Channel5, Channel6, Channel7, Channel8;
        
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            NetcodeTypes.SerializeFloatAsHalf(serializer,ref Channel1);
            NetcodeTypes.SerializeFloatAsHalf(serializer,ref Channel2);
            NetcodeTypes.SerializeFloatAsHalf(serializer,ref Channel3);
            NetcodeTypes.SerializeFloatAsHalf(serializer,ref Channel4);
            NetcodeTypes.SerializeFloatAsHalf(serializer,ref Channel5);
            NetcodeTypes.SerializeFloatAsHalf(serializer,ref Channel6);
            NetcodeTypes.SerializeFloatAsHalf(serializer,ref Channel7);
            NetcodeTypes.SerializeFloatAsHalf(serializer,ref Channel8);
        }
    }
    
    /// <summary>
    /// Contains information about a video stream of a sensor.
    /// </summary>
    [Serializable]
    public struct NetworkVideoStreamInformation : INetworkSerializable, IEquatable<NetworkVideoStreamInformation>
    {
        public string VideoStreamUri;
        public int StreamId;
        public int Bitrate;
        public float Framerate;
        public float VerticalResolution;
        public float HorizontalResolution;
        
        /// <summary>
        /// Checks the equality of <see cref="NetworkVideoStreamInformation"/>.
        /// </summary>
        /// <param name="other">The other object that should be <see cref="NetworkVideoStreamInformation"/> in order for this to be true.</param>
        public bool Equals(NetworkVideoStreamInformation other)
        {
            // Only the URI and stream id decide equality; bitrate, framerate and resolution
            // changes count as equal.
            return VideoStreamUri == other.VideoStreamUri && StreamId == other.StreamId;
        }

        /// <summary>
        /// <inheritdoc cref="INetworkSerializable.NetworkSerialize{T}"/>
        /// </summary>
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            // Null is replaced by an empty string before writing, because serializing a null
            // string is not supported; a reader therefore gets an empty string, never null.
            if (string.IsNullOrEmpty(VideoStreamUri))
            {
                VideoStreamUri = "";
            }
            
            serializer.SerializeValue(ref VideoStreamUri);
            serializer.SerializeValue(ref StreamId);
            serializer.SerializeValue(ref Bitrate);
            // Halves keep whole numbers exact only up to 2048, so a horizontal resolution of 3840
            // may come back rounded.
            NetcodeTypes.SerializeFloatAsHalf(serializer, ref Framerate);
            NetcodeTypes.SerializeFloatAsHalf(serializer, ref VerticalResolution);
            NetcodeTypes.SerializeFloatAsHalf(serializer, ref HorizontalResolution);
        }
    }
    
    
    public struct NetworkDrawnPoint : INetworkSerializable, IEquatable<NetworkDrawnPoint>, IEquatable<Vector3>
    {
        // Original Manipulator Points size 15.5 / float. (3x * 15.5f)
        // New size = 11.5f
        // Reduction of 25.81 percent
        public Vector3 vector;
        public float size;

        public bool Equals(NetworkDrawnPoint other)
        {
            // Equality ignores size, so two points at the same position with different sizes count
            // as equal.
            return vector == other.vector;
        }

        public bool Equals(Vector3 other)
        {
            return vector == other;
        }

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            NetcodeTypes.SerializeVector3(serializer, ref vector);
            NetcodeTypes.SerializeFloatAsHalf(serializer, ref size);
        }
        
        /// <summary>
        /// A point made from a Vector3 always starts with size 1.
        /// </summary>
        public static implicit operator NetworkDrawnPoint(Vector3 value) { return new NetworkDrawnPoint(){size = 1, vector = value}; }

        public static implicit operator Vector3(NetworkDrawnPoint value) { return value.vector; }
    }
}
