// Stand-in for Odin Serializer's binary data writer/reader (Sirenix.Serialization.BinaryDataWriter/Reader): SerializationNodes to and from compact bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Sirenix.Serialization
{
    internal static class BinaryNodeFormat
    {
        const byte Version = 1;

        enum ValueCode : byte
        {
            Bool = 1, Byte, SByte, Short, UShort, Int, UInt, Long, ULong, Float, Double, Decimal, Char, String, Bytes,
        }

        /// <summary>
        /// Bytes written here follow this stub's own layout (a version byte, then nested node
        /// entries), not Odin's binary entry format, so neither can read the other's data.
        /// </summary>
        public static void Write(Stream stream, SerializationNode root)
        {
            using var writer = new BinaryWriter(stream, Encoding.UTF8, true);
            writer.Write(Version);
            WriteNode(writer, root);
        }

        public static SerializationNode Read(Stream stream)
        {
            using var reader = new BinaryReader(stream, Encoding.UTF8, true);
            var version = reader.ReadByte();
            if (version != Version) throw new InvalidDataException("Odin binary data: unknown version " + version + ".");
            return ReadNode(reader);
        }

        static void WriteNode(BinaryWriter w, SerializationNode node)
        {
            w.Write((byte)node.Kind);
            switch (node.Kind)
            {
                case SerializationNodeKind.Null:
                    return;
                case SerializationNodeKind.Reference:
                    w.Write(node.Id);
                    return;
                case SerializationNodeKind.Value:
                    WriteString(w, node.TypeName);
                    WriteValue(w, node.Value);
                    return;
                case SerializationNodeKind.Object:
                    WriteString(w, node.TypeName);
                    w.Write(node.Id);
                    w.Write(node.Members.Count);
                    foreach (var pair in node.Members)
                    {
                        w.Write(pair.Key);
                        WriteNode(w, pair.Value);
                    }
                    return;
                case SerializationNodeKind.Sequence:
                    WriteString(w, node.TypeName);
                    w.Write(node.Id);
                    w.Write(node.Items.Count);
                    foreach (var item in node.Items) WriteNode(w, item);
                    return;
            }
        }

        static SerializationNode ReadNode(BinaryReader r)
        {
            var kind = (SerializationNodeKind)r.ReadByte();
            var node = new SerializationNode { Kind = kind };
            switch (kind)
            {
                case SerializationNodeKind.Null:
                    return SerializationNode.Null;
                case SerializationNodeKind.Reference:
                    node.Id = r.ReadInt32();
                    return node;
                case SerializationNodeKind.Value:
                    node.TypeName = ReadString(r);
                    node.Value = ReadValue(r);
                    return node;
                case SerializationNodeKind.Object:
                {
                    node.TypeName = ReadString(r);
                    node.Id = r.ReadInt32();
                    var count = r.ReadInt32();
                    node.Members = new List<KeyValuePair<string, SerializationNode>>(count);
                    for (var i = 0; i < count; i++)
                    {
                        var name = r.ReadString();
                        node.Members.Add(new KeyValuePair<string, SerializationNode>(name, ReadNode(r)));
                    }
                    return node;
                }
                case SerializationNodeKind.Sequence:
                {
                    node.TypeName = ReadString(r);
                    node.Id = r.ReadInt32();
                    var count = r.ReadInt32();
                    node.Items = new List<SerializationNode>(count);
                    for (var i = 0; i < count; i++) node.Items.Add(ReadNode(r));
                    return node;
                }
            }
            throw new InvalidDataException("Odin binary data: bad entry kind " + (byte)kind + ".");
        }

        static void WriteString(BinaryWriter w, string s)
        {
            w.Write(s != null);
            if (s != null) w.Write(s);
        }

        static string ReadString(BinaryReader r) => r.ReadBoolean() ? r.ReadString() : null;

        static void WriteValue(BinaryWriter w, object value)
        {
            switch (value)
            {
                case bool v: w.Write((byte)ValueCode.Bool); w.Write(v); break;
                case byte v: w.Write((byte)ValueCode.Byte); w.Write(v); break;
                case sbyte v: w.Write((byte)ValueCode.SByte); w.Write(v); break;
                case short v: w.Write((byte)ValueCode.Short); w.Write(v); break;
                case ushort v: w.Write((byte)ValueCode.UShort); w.Write(v); break;
                case int v: w.Write((byte)ValueCode.Int); w.Write(v); break;
                case uint v: w.Write((byte)ValueCode.UInt); w.Write(v); break;
                case long v: w.Write((byte)ValueCode.Long); w.Write(v); break;
                case ulong v: w.Write((byte)ValueCode.ULong); w.Write(v); break;
                case float v: w.Write((byte)ValueCode.Float); w.Write(v); break;
                case double v: w.Write((byte)ValueCode.Double); w.Write(v); break;
                case decimal v: w.Write((byte)ValueCode.Decimal); w.Write(v); break;
                case char v: w.Write((byte)ValueCode.Char); w.Write((ushort)v); break;
                case string v: w.Write((byte)ValueCode.String); w.Write(v); break;
                case byte[] v: w.Write((byte)ValueCode.Bytes); w.Write(v.Length); w.Write(v); break;
                default: throw new InvalidOperationException("Odin binary data: cannot write value of type " + value?.GetType());
            }
        }

        static object ReadValue(BinaryReader r)
        {
            var code = (ValueCode)r.ReadByte();
            switch (code)
            {
                case ValueCode.Bool: return r.ReadBoolean();
                case ValueCode.Byte: return r.ReadByte();
                case ValueCode.SByte: return r.ReadSByte();
                case ValueCode.Short: return r.ReadInt16();
                case ValueCode.UShort: return r.ReadUInt16();
                case ValueCode.Int: return r.ReadInt32();
                case ValueCode.UInt: return r.ReadUInt32();
                case ValueCode.Long: return r.ReadInt64();
                case ValueCode.ULong: return r.ReadUInt64();
                case ValueCode.Float: return r.ReadSingle();
                case ValueCode.Double: return r.ReadDouble();
                case ValueCode.Decimal: return r.ReadDecimal();
                case ValueCode.Char: return (char)r.ReadUInt16();
                case ValueCode.String: return r.ReadString();
                case ValueCode.Bytes: return r.ReadBytes(r.ReadInt32());
            }
            throw new InvalidDataException("Odin binary data: bad value code " + (byte)code + ".");
        }
    }
}
