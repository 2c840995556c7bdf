// Stand-in for FlatGeobuf.NTS's FeatureCollectionConversions (FlatGeobuf format library): NTS feature collection to FlatGeobuf bytes and back.
using System;
using System.Collections.Generic;
using System.IO;
using NetTopologySuite.Features;

namespace FlatGeobuf.NTS
{
    public static class FeatureCollectionConversions
    {
        /// <summary>
        /// Writes the collection as a FlatGeobuf file without a spatial index. With
        /// <see cref="GeometryType.Unknown"/> every feature geometry carries its own type.
        /// Dimensions: 2 = XY, 3 = XYZ, 4 = XYZM.
        /// </summary>
        public static byte[] Serialize(this FeatureCollection fc, GeometryType geometryType, byte dimensions = 2)
        {
            if (fc == null) throw new ArgumentNullException(nameof(fc));
            var columns = FlatGeobufWriter.CollectColumns(fc);
            using var stream = new MemoryStream();
            stream.Write(FlatGeobufLayout.Magic, 0, FlatGeobufLayout.Magic.Length);
            var header = FlatGeobufWriter.BuildHeader(geometryType, dimensions, columns, (ulong)fc.Count);
            stream.Write(header, 0, header.Length);
            foreach (var feature in fc)
            {
                var bytes = FlatGeobufWriter.BuildFeature(feature, geometryType, dimensions, columns);
                stream.Write(bytes, 0, bytes.Length);
            }
            return stream.ToArray();
        }

        /// <summary>Reads FlatGeobuf bytes (with or without a spatial index) into a feature collection.</summary>
        public static FeatureCollection Deserialize(byte[] bytes)
        {
            if (bytes == null) throw new ArgumentNullException(nameof(bytes));
            return FlatGeobufReader.Read(bytes);
        }
    }
}
