// Stand-in for FlatGeobuf.NTS's writer (FlatGeobuf format library): encodes the header, feature properties and NTS geometries as size-prefixed FlatBuffers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Google.FlatBuffers;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using L = FlatGeobuf.FlatGeobufLayout;

namespace FlatGeobuf.NTS
{
    internal static class FlatGeobufWriter
    {
        internal sealed class ColumnInfo
        {
            public string Name;
            public ColumnType Type;
        }

        public static List<ColumnInfo> CollectColumns(FeatureCollection fc)
        {
            var columns = new List<ColumnInfo>();
            var byName = new Dictionary<string, ColumnInfo>();
            foreach (var feature in fc)
            {
                if (feature?.Attributes == null) continue;
                foreach (var name in feature.Attributes.GetNames())
                {
                    var value = feature.Attributes[name];
                    if (!byName.TryGetValue(name, out var column))
                    {
                        column = new ColumnInfo { Name = name, Type = value == null ? ColumnType.String : TypeOf(value) };
                        byName[name] = column;
                        columns.Add(column);
                    }
                    else if (value != null && column.Type != TypeOf(value))
                    {
                        // Mixed value types in one column fall back to JSON text.
                        column.Type = ColumnType.Json;
                    }
                }
            }
            return columns;
        }

        private static ColumnType TypeOf(object value) => value switch
        {
            bool => ColumnType.Bool,
            sbyte => ColumnType.Byte,
            byte => ColumnType.UByte,
            short => ColumnType.Short,
            ushort => ColumnType.UShort,
            int => ColumnType.Int,
            uint => ColumnType.UInt,
            long => ColumnType.Long,
            ulong => ColumnType.ULong,
            float => ColumnType.Float,
            double => ColumnType.Double,
            decimal => ColumnType.Double,
            string => ColumnType.String,
            DateTime => ColumnType.DateTime,
            DateTimeOffset => ColumnType.DateTime,
            byte[] => ColumnType.Binary,
            _ => ColumnType.Json
        };

        public static byte[] BuildHeader(GeometryType geometryType, byte dimensions, List<ColumnInfo> columns, ulong count)
        {
            var builder = new FlatBufferBuilder(1024);
            var columnOffsets = new int[columns.Count];
            for (var i = 0; i < columns.Count; i++)
            {
                var name = builder.CreateString(columns[i].Name);
                builder.StartTable(L.ColumnFieldCount);
                builder.AddOffset(L.ColumnName, name.Value, 0);
                builder.AddByte(L.ColumnTypeSlot, (byte)columns[i].Type, 0);
                columnOffsets[i] = builder.EndTable();
            }
            var columnsVector = 0;
            if (columnOffsets.Length > 0)
            {
                builder.StartVector(4, columnOffsets.Length, 4);
                for (var i = columnOffsets.Length - 1; i >= 0; i--) builder.AddOffset(columnOffsets[i]);
                columnsVector = builder.EndVector().Value;
            }
            builder.StartTable(L.HeaderFieldCount);
            builder.AddUlong(L.HeaderFeaturesCount, count, 0);
            if (columnsVector != 0) builder.AddOffset(L.HeaderColumns, columnsVector, 0);
            builder.AddUshort(L.HeaderIndexNodeSize, 0, 16);
            builder.AddByte(L.HeaderGeometryType, (byte)geometryType, 0);
            builder.AddBool(L.HeaderHasZ, dimensions >= 3, false);
            builder.AddBool(L.HeaderHasM, dimensions >= 4, false);
            var header = builder.EndTable();
            builder.FinishSizePrefixed(header);
            return builder.SizedByteArray();
        }

        public static byte[] BuildFeature(IFeature feature, GeometryType headerType, byte dimensions, List<ColumnInfo> columns)
        {
            var builder = new FlatBufferBuilder(1024);
            var geometry = 0;
            if (feature?.Geometry != null && !feature.Geometry.IsEmpty)
                geometry = BuildGeometry(builder, feature.Geometry, headerType == GeometryType.Unknown, dimensions);

            var properties = EncodeProperties(feature?.Attributes, columns);
            var propertiesVector = 0;
            if (properties.Length > 0)
            {
                builder.StartVector(1, properties.Length, 1);
                for (var i = properties.Length - 1; i >= 0; i--) builder.AddByte(properties[i]);
                propertiesVector = builder.EndVector().Value;
            }
            builder.StartTable(L.FeatureFieldCount);
            if (geometry != 0) builder.AddOffset(L.FeatureGeometry, geometry, 0);
            if (propertiesVector != 0) builder.AddOffset(L.FeatureProperties, propertiesVector, 0);
            var root = builder.EndTable();
            builder.FinishSizePrefixed(root);
            return builder.SizedByteArray();
        }

        private static byte[] EncodeProperties(IAttributesTable attributes, List<ColumnInfo> columns)
        {
            if (attributes == null) return Array.Empty<byte>();
            using var stream = new MemoryStream();
            using var writer = new BinaryWriter(stream, Encoding.UTF8);
            for (ushort i = 0; i < columns.Count; i++)
            {
                var column = columns[i];
                if (!attributes.Exists(column.Name)) continue;
                var value = attributes[column.Name];
                if (value == null) continue;
                writer.Write(i);
                switch (column.Type)
                {
                    case ColumnType.Bool: writer.Write((bool)value); break;
                    case ColumnType.Byte: writer.Write((sbyte)value); break;
                    case ColumnType.UByte: writer.Write((byte)value); break;
                    case ColumnType.Short: writer.Write((short)value); break;
                    case ColumnType.UShort: writer.Write((ushort)value); break;
                    case ColumnType.Int: writer.Write((int)value); break;
                    case ColumnType.UInt: writer.Write((uint)value); break;
                    case ColumnType.Long: writer.Write((long)value); break;
                    case ColumnType.ULong: writer.Write((ulong)value); break;
                    case ColumnType.Float: writer.Write((float)value); break;
                    case ColumnType.Double: writer.Write(Convert.ToDouble(value, CultureInfo.InvariantCulture)); break;
                    case ColumnType.Binary:
                        var data = (byte[])value;
                        writer.Write((uint)data.Length);
                        writer.Write(data);
                        break;
                    default:
                        WriteText(writer, TextOf(column.Type, value));
                        break;
                }
            }
            return stream.ToArray();
        }

        private static string TextOf(ColumnType type, object value)
        {
            if (type == ColumnType.DateTime)
            {
                return value switch
                {
                    DateTime dt => dt.ToString("o", CultureInfo.InvariantCulture),
                    DateTimeOffset dto => dto.ToString("o", CultureInfo.InvariantCulture),
                    _ => Convert.ToString(value, CultureInfo.InvariantCulture)
                };
            }
            if (type == ColumnType.String) return (string)value;
            return Newtonsoft.Json.JsonConvert.SerializeObject(value);
        }

        private static void WriteText(BinaryWriter writer, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
            writer.Write((uint)bytes.Length);
            writer.Write(bytes);
        }

        private static GeometryType TypeOf(Geometry geometry) => geometry switch
        {
            Point => GeometryType.Point,
            LineString => GeometryType.LineString,
            Polygon => GeometryType.Polygon,
            MultiPoint => GeometryType.MultiPoint,
            MultiLineString => GeometryType.MultiLineString,
            MultiPolygon => GeometryType.MultiPolygon,
            GeometryCollection => GeometryType.GeometryCollection,
            _ => throw new NotSupportedException("FlatGeobuf cannot hold geometry " + geometry.GeometryType)
        };

        private static int BuildGeometry(FlatBufferBuilder builder, Geometry geometry, bool writeType, byte dimensions)
        {
            var type = TypeOf(geometry);
            if (type == GeometryType.MultiPolygon || type == GeometryType.GeometryCollection)
            {
                var parts = new int[geometry.NumGeometries];
                for (var i = 0; i < parts.Length; i++)
                    parts[i] = BuildGeometry(builder, geometry.GetGeometryN(i), true, dimensions);
                builder.StartVector(4, parts.Length, 4);
                for (var i = parts.Length - 1; i >= 0; i--) builder.AddOffset(parts[i]);
                var partsVector = builder.EndVector().Value;
                builder.StartTable(L.GeometryFieldCount);
                builder.AddOffset(L.GeometryParts, partsVector, 0);
                builder.AddByte(L.GeometryType, (byte)type, 0);
                return builder.EndTable();
            }

            var coordinates = new List<Coordinate>();
            var ends = new List<uint>();
            switch (geometry)
            {
                case Polygon polygon:
                    coordinates.AddRange(polygon.ExteriorRing.Coordinates);
                    ends.Add((uint)coordinates.Count);
                    foreach (var hole in polygon.InteriorRings)
                    {
                        coordinates.AddRange(hole.Coordinates);
                        ends.Add((uint)coordinates.Count);
                    }
                    break;
                case MultiLineString multiLine:
                    for (var i = 0; i < multiLine.NumGeometries; i++)
                    {
                        coordinates.AddRange(multiLine.GetGeometryN(i).Coordinates);
                        ends.Add((uint)coordinates.Count);
                    }
                    break;
                default:
                    coordinates.AddRange(geometry.Coordinates);
                    break;
            }

            var xy = CreateDoubles(builder, coordinates, c => c.X, c => c.Y);
            var z = dimensions >= 3 ? CreateDoubles(builder, coordinates, c => double.IsNaN(c.Z) ? 0 : c.Z) : 0;
            var m = dimensions >= 4 ? CreateDoubles(builder, coordinates, c => double.IsNaN(c.M) ? 0 : c.M) : 0;
            var endsVector = 0;
            if (ends.Count > 1)
            {
                builder.StartVector(4, ends.Count, 4);
                for (var i = ends.Count - 1; i >= 0; i--) builder.AddUint(ends[i]);
                endsVector = builder.EndVector().Value;
            }
            builder.StartTable(L.GeometryFieldCount);
            if (endsVector != 0) builder.AddOffset(L.GeometryEnds, endsVector, 0);
            builder.AddOffset(L.GeometryXy, xy, 0);
            if (z != 0) builder.AddOffset(L.GeometryZ, z, 0);
            if (m != 0) builder.AddOffset(L.GeometryM, m, 0);
            if (writeType) builder.AddByte(L.GeometryType, (byte)type, 0);
            return builder.EndTable();
        }

        private static int CreateDoubles(FlatBufferBuilder builder, List<Coordinate> coordinates, params Func<Coordinate, double>[] getters)
        {
            var count = coordinates.Count * getters.Length;
            builder.StartVector(8, count, 8);
            for (var i = coordinates.Count - 1; i >= 0; i--)
            for (var g = getters.Length - 1; g >= 0; g--)
                builder.AddDouble(getters[g](coordinates[i]));
            return builder.EndVector().Value;
        }
    }
}
