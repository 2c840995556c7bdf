// Stand-in for Microsoft.MixedReality.QR.QRCode: a detected QR code (id, decoded data, physical size, last detection time).
using System;

namespace Microsoft.MixedReality.QR
{
    public class QRCode
    {
        /// <summary>
        /// Real QRCode objects come only from a QRCodeWatcher and have no public constructor; this
        /// stub can be built directly.
        /// </summary>
        public QRCode(Guid id, string data, float physicalSideLength, DateTimeOffset lastDetectedTime, Guid spatialGraphNodeId = default, byte[] rawData = null)
        {
            Id = id;
            Data = data;
            PhysicalSideLength = physicalSideLength;
            LastDetectedTime = lastDetectedTime;
            SpatialGraphNodeId = spatialGraphNodeId;
            RawData = rawData ?? Array.Empty<byte>();
        }

        public Guid Id { get; }

        public string Data { get; }

        public float PhysicalSideLength { get; }

        public DateTimeOffset LastDetectedTime { get; }

        public Guid SpatialGraphNodeId { get; }

        public byte[] RawData { get; }

        public override string ToString() => Data;
    }
}
