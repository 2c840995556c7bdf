// Stand-in for Odin Serializer's JSON data writer/reader (Sirenix.Serialization.JsonDataWriter/Reader): SerializationNodes to and from JSON text ($id, $ref, $type, $values).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace Sirenix.Serialization
{
    internal static class JsonNodeFormat
    {
        public static void Write(Stream stream, SerializationNode root)
        {
            using var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true });
            WriteNode(writer, root);
        }

        public static SerializationNode Read(Stream stream)
        {
            using var document = JsonDocument.Parse(stream);
            return ReadNode(document.RootElement);
        }

        static void WriteNode(Utf8JsonWriter w, SerializationNode node)
        {
            switch (node.Kind)
            {
                case SerializationNodeKind.Null:
                    w.WriteNullValue();
                    return;
                case SerializationNodeKind.Reference:
                    w.WriteStartObject();
                    // A shared reference is written as an object that holds only "$ref" and the
                    // id. Odin's JSON writer instead writes it as a "$iref:" string, so the two
                    // texts differ.
                    w.WriteNumber("$ref", node.Id);
                    w.WriteEndObject();
                    return;
                case SerializationNodeKind.Value:
                    if (node.TypeName == null)
                    {
                        WriteValue(w, node.Value);
                        return;
                    }
                    w.WriteStartObject();
                    w.WriteString("$type", node.TypeName);
                    w.WritePropertyName("$value");
                    WriteValue(w, node.Value);
                    w.WriteEndObject();
                    return;
                case SerializationNodeKind.Object:
                    w.WriteStartObject();
                    if (node.Id >= 0) w.WriteNumber("$id", node.Id);
                    if (node.TypeName != null) w.WriteString("$type", node.TypeName);
                    foreach (var pair in node.Members)
                    {
                        w.WritePropertyName(pair.Key);
                        WriteNode(w, pair.Value);
                    }
                    w.WriteEndObject();
                    return;
                case SerializationNodeKind.Sequence:
                    w.WriteStartObject();
                    if (node.Id >= 0) w.WriteNumber("$id", node.Id);
                    if (node.TypeName != null) w.WriteString("$type", node.TypeName);
                    // Items go in a "$values" array with no length entry. Odin's JSON writer uses
                    // "$rlength" and "$rcontent" instead.
                    w.WriteStartArray("$values");
                    foreach (var item in node.Items) WriteNode(w, item);
                    w.WriteEndArray();
                    w.WriteEndObject();
                    return;
            }
        }

        static void WriteValue(Utf8JsonWriter w, object value)
        {
            switch (value)
            {
                case bool v: w.WriteBooleanValue(v); break;
                case string v: w.WriteStringValue(v); break;
                case char v: w.WriteStringValue(v.ToString()); break;
                case byte[] v: w.WriteBase64StringValue(v); break;
                case float v when float.IsNaN(v) || float.IsInfinity(v): w.WriteStringValue(v.ToString("R", CultureInfo.InvariantCulture)); break;
                case double v when double.IsNaN(v) || double.IsInfinity(v): w.WriteStringValue(v.ToString("R", CultureInfo.InvariantCulture)); break;
                case float v: w.WriteNumberValue(v); break;
                case double v: w.WriteNumberValue(v); break;
                case decimal v: w.WriteNumberValue(v); break;
                case ulong v: w.WriteNumberValue(v); break;
                case long v: w.WriteNumberValue(v); break;
                case IConvertible v: w.WriteNumberValue(v.ToInt64(CultureInfo.InvariantCulture)); break;
                default: throw new InvalidOperationException("Odin JSON data: cannot write value of type " + value?.GetType());
            }
        }

        static SerializationNode ReadNode(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Null:
                case JsonValueKind.Undefined:
                    return SerializationNode.Null;
                case JsonValueKind.True:
                case JsonValueKind.False:
                case JsonValueKind.String:
                case JsonValueKind.Number:
                    return new SerializationNode { Kind = SerializationNodeKind.Value, Value = ReadValue(e) };
                case JsonValueKind.Array:
                {
                    var node = new SerializationNode { Kind = SerializationNodeKind.Sequence, Items = new List<SerializationNode>() };
                    foreach (var item in e.EnumerateArray()) node.Items.Add(ReadNode(item));
                    return node;
                }
            }

            if (e.TryGetProperty("$ref", out var reference))
            {
                return new SerializationNode { Kind = SerializationNodeKind.Reference, Id = reference.GetInt32() };
            }
            var typeName = e.TryGetProperty("$type", out var t) ? t.GetString() : null;
            var id = e.TryGetProperty("$id", out var i) ? i.GetInt32() : -1;
            if (e.TryGetProperty("$value", out var value))
            {
                return new SerializationNode { Kind = SerializationNodeKind.Value, TypeName = typeName, Value = ReadValue(value) };
            }
            if (e.TryGetProperty("$values", out var values))
            {
                var node = new SerializationNode { Kind = SerializationNodeKind.Sequence, TypeName = typeName, Id = id, Items = new List<SerializationNode>() };
                foreach (var item in values.EnumerateArray()) node.Items.Add(ReadNode(item));
                return node;
            }
            var obj = new SerializationNode
            {
                Kind = SerializationNodeKind.Object,
                TypeName = typeName,
                Id = id,
                Members = new List<KeyValuePair<string, SerializationNode>>(),
            };
            foreach (var property in e.EnumerateObject())
            {
                if (property.Name == "$id" || property.Name == "$type") continue;
                obj.Members.Add(new KeyValuePair<string, SerializationNode>(property.Name, ReadNode(property.Value)));
            }
            return obj;
        }

        static object ReadValue(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.GetRawText();
                default: return null;
            }
        }
    }
}
