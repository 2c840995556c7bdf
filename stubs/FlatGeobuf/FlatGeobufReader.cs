// Stand-in for FlatGeobuf.NTS's reader (FlatGeobuf format library): decodes FlatGeobuf bytes into NTS features with their attributes.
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
    internal static class FlatGeobufReader
    {
        private static readonly GeometryFactory Factory = new GeometryFactory();

        public static FeatureCollection Read(byte[] bytes)
        {
            if (bytes.Length < 12 || bytes[0] != L.Magic[0] || bytes[1] != L.Magic[1] || bytes[2] != L.Magic[2] ||
                bytes[4] != L.Magic[4] || bytes[5] != L.Magic[5] || bytes[6] != L.Magic[6])
                throw new InvalidDataException("Not a FlatGeobuf file.");

            var bb = new ByteBuffer(bytes);
            var position = 8;
            var headerSize = bb.GetInt(position);
            var header = RootTable(bb, position);
            position += 4 + headerSize;

            var geometryType = (GeometryType)ReadByte(header, L.HeaderGeometryType, 0);
            var hasZ = ReadByte(header, L.HeaderHasZ, 0) != 0;
            var hasM = ReadByte(header, L.HeaderHasM, 0) != 0;
            var featuresCount = ReadULong(header, L.HeaderFeaturesCount);
            var indexNodeSize = ReadUShort(header, L.HeaderIndexNodeSize, 16);
            var columns = ReadColumns(header, L.HeaderColumns);

            if (indexNodeSize > 0 && featuresCount > 0)
                position += (int)PackedRTreeSize(featuresCount, indexNodeSize);

            var collection = new FeatureCollection();
            while (position + 4 <= bytes.Length)
            {
                var featureSize = bb.GetInt(position);
                var feature = RootTable(bb, position);
                position += 4 + featureSize;

                Geometry geometry = null;
                var geometryOffset = feature.__offset(L.VTable(L.FeatureGeometry));
                if (geometryOffset != 0)
                {
                    var geometryTable = SubTable(feature, geometryOffset);
                    geometry = ReadGeometry(geometryTable, geometryType, hasZ, hasM);
                }
                var featureColumns = ReadColumns(feature, L.FeatureColumns) ?? columns;
                var attributes = ReadProperties(feature, featureColumns);
                collection.Add(new Feature(geometry, attributes));
            }
            return collection;
        }

        private static Table RootTable(ByteBuffer bb, int sizePrefixPosition)
        {
            var root = sizePrefixPosition + 4;
            return new Table(root + bb.GetInt(root), bb);
        }

        private static Table SubTable(Table table, int fieldOffset) => new Table(table.__indirect(table.bb_pos + fieldOffset), table.bb);

        private static byte ReadByte(Table table, int slot, byte defaultValue)
        {
            var o = table.__offset(L.VTable(slot));
            return o != 0 ? table.bb.Get(table.bb_pos + o) : defaultValue;
        }

        private static ushort ReadUShort(Table table, int slot, ushort defaultValue)
        {
            var o = table.__offset(L.VTable(slot));
            return o != 0 ? table.bb.GetUshort(table.bb_pos + o) : defaultValue;
        }

        private static ulong ReadULong(Table table, int slot)
        {
            var o = table.__offset(L.VTable(slot));
            return o != 0 ? table.bb.GetUlong(table.bb_pos + o) : 0;
        }

        private static List<(string Name, ColumnType Type)> ReadColumns(Table table, int slot)
        {
            var o = table.__offset(L.VTable(slot));
            if (o == 0) return null;
            var length = table.__vector_len(o);
            var start = table.__vector(o);
            var columns = new List<(string, ColumnType)>(length);
            for (var i = 0; i < length; i++)
            {
                var column = new Table(table.__indirect(start + i * 4), table.bb);
                var nameOffset = column.__offset(L.VTable(L.ColumnName));
                var name = nameOffset != 0 ? column.__string(column.bb_pos + nameOffset) : string.Empty;
                columns.Add((name, (ColumnType)ReadByte(column, L.ColumnTypeSlot, 0)));
            }
            return columns;
        }

        private static AttributesTable ReadProperties(Table feature, List<(string Name, ColumnType Type)> columns)
        {
            var attributes = new AttributesTable();
            var o = feature.__offset(L.VTable(L.FeatureProperties));
            if (o == 0 || columns == null) return attributes;
            var length = feature.__vector_len(o);
            var start = feature.__vector(o);
            var bytes = feature.bb.ToArray<byte>(start, length);
            using var reader = new BinaryReader(new MemoryStream(bytes), Encoding.UTF8);
            while (reader.BaseStream.Position < length)
            {
                var index = reader.ReadUInt16();
                if (index >= columns.Count) throw new InvalidDataException("FlatGeobuf property refers to column " + index + " of " + columns.Count + ".");
                var column = columns[index];
                object value = column.Type switch
                {
                    ColumnType.Bool => reader.ReadBoolean(),
                    ColumnType.Byte => reader.ReadSByte(),
                    ColumnType.UByte => reader.ReadByte(),
                    ColumnType.Short => reader.ReadInt16(),
                    ColumnType.UShort => reader.ReadUInt16(),
                    ColumnType.Int => reader.ReadInt32(),
                    ColumnType.UInt => reader.ReadUInt32(),
                    ColumnType.Long => reader.ReadInt64(),
                    ColumnType.ULong => reader.ReadUInt64(),
                    ColumnType.Float => reader.ReadSingle(),
                    ColumnType.Double => reader.ReadDouble(),
                    ColumnType.Binary => reader.ReadBytes((int)reader.ReadUInt32()),
                    ColumnType.DateTime => ParseDate(ReadText(reader)),
                    ColumnType.Json => ParseJson(ReadText(reader)),
                    _ => ReadText(reader)
                };
                if (attributes.Exists(column.Name)) attributes[column.Name] = value;
                else attributes.Add(column.Name, value);
            }
            return attributes;
        }

        private static string ReadText(BinaryReader reader) => Encoding.UTF8.GetString(reader.ReadBytes((int)reader.ReadUInt32()));

        private static object ParseDate(string text) =>
            DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var date) ? date : text;

        private static object ParseJson(string text)
        {
            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject(text);
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return text;
            }
        }

        private static double[] ReadDoubles(Table table, int slot)
        {
            var o = table.__offset(L.VTable(slot));
            if (o == 0) return null;
            return table.bb.ToArray<double>(table.__vector(o), table.__vector_len(o));
        }

        private static uint[] ReadUInts(Table table, int slot)
        {
            var o = table.__offset(L.VTable(slot));
            if (o == 0) return null;
            return table.bb.ToArray<uint>(table.__vector(o), table.__vector_len(o));
        }

        private static Geometry ReadGeometry(Table table, GeometryType headerType, bool hasZ, bool hasM)
        {
            var type = headerType;
            var typeOffset = table.__offset(L.VTable(L.GeometryType));
            if (typeOffset != 0) type = (GeometryType)table.bb.Get(table.bb_pos + typeOffset);

            if (type == GeometryType.MultiPolygon || type == GeometryType.GeometryCollection)
            {
                var o = table.__offset(L.VTable(L.GeometryParts));
                var count = o != 0 ? table.__vector_len(o) : 0;
                var start = o != 0 ? table.__vector(o) : 0;
                var parts = new Geometry[count];
                for (var i = 0; i < count; i++)
                {
                    var part = new Table(table.__indirect(start + i * 4), table.bb);
                    parts[i] = ReadGeometry(part, type == GeometryType.MultiPolygon ? GeometryType.Polygon : GeometryType.Unknown, hasZ, hasM);
                }
                if (type == GeometryType.MultiPolygon)
                    return Factory.CreateMultiPolygon(Array.ConvertAll(parts, p => (Polygon)p));
                return Factory.CreateGeometryCollection(parts);
            }

            var xy = ReadDoubles(table, L.GeometryXy) ?? Array.Empty<double>();
            var z = hasZ ? ReadDoubles(table, L.GeometryZ) : null;
            var m = hasM ? ReadDoubles(table, L.GeometryM) : null;
            var ends = ReadUInts(table, L.GeometryEnds);
            var points = xy.Length / 2;
            var sequence = MakeSequence(xy, z, m, 0, points);

            switch (type)
            {
                case GeometryType.Point:
                    return points == 0 ? Factory.CreatePoint() : Factory.CreatePoint(sequence);
                case GeometryType.MultiPoint:
                    return Factory.CreateMultiPoint(sequence);
                case GeometryType.LineString:
                    return Factory.CreateLineString(sequence);
                case GeometryType.MultiLineString:
                {
                    var lines = new List<LineString>();
                    foreach (var (from, to) in Spans(ends, points))
                        lines.Add(Factory.CreateLineString(MakeSequence(xy, z, m, from, to)));
                    return Factory.CreateMultiLineString(lines.ToArray());
                }
                case GeometryType.Polygon:
                {
                    var rings = new List<LinearRing>();
                    foreach (var (from, to) in Spans(ends, points))
                        rings.Add(Factory.CreateLinearRing(MakeSequence(xy, z, m, from, to)));
                    if (rings.Count == 0) return Factory.CreatePolygon();
                    return Factory.CreatePolygon(rings[0], rings.GetRange(1, rings.Count - 1).ToArray());
                }
                default:
                    throw new NotSupportedException("FlatGeobuf geometry type " + type + " is not supported.");
            }
        }

        private static IEnumerable<(int, int)> Spans(uint[] ends, int points)
        {
            if (ends == null || ends.Length == 0)
            {
                yield return (0, points);
                yield break;
            }
            var from = 0;
            foreach (var end in ends)
            {
                yield return (from, (int)end);
                from = (int)end;
            }
        }

        private static CoordinateSequence MakeSequence(double[] xy, double[] z, double[] m, int from, int to)
        {
            var count = to - from;
            var dimension = 2 + (z != null ? 1 : 0) + (m != null ? 1 : 0);
            var measures = m != null ? 1 : 0;
            var sequence = Factory.CoordinateSequenceFactory.Create(count, dimension, measures);
            for (var i = 0; i < count; i++)
            {
                var p = from + i;
                sequence.SetX(i, xy[2 * p]);
                sequence.SetY(i, xy[2 * p + 1]);
                if (z != null) sequence.SetZ(i, z[p]);
                if (m != null) sequence.SetM(i, m[p]);
            }
            return sequence;
        }

        /// <summary>Byte size of the packed Hilbert R-tree that follows the header when an index is present.</summary>
        private static long PackedRTreeSize(ulong numItems, ushort nodeSize)
        {
            // Unlike FlatGeobuf's own packed R-tree size calculation, which throws when the node
            // size is below 2 or the item count is 0, nothing here checks nodeSize or numItems.
            var n = (long)numItems;
            long numNodes = n;
            do
            {
                n = (n + nodeSize - 1) / nodeSize;
                numNodes += n;
            } while (n != 1);
            return numNodes * 40;
        }
    }
}
