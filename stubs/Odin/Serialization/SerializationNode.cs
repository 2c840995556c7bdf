// Stand-in for Odin Serializer's node model (Sirenix.Serialization.SerializationNode): one entry of a serialized graph, shared by the binary and JSON formats.
using System.Collections.Generic;

namespace Sirenix.Serialization
{
    public enum SerializationNodeKind : byte
    {
        Null = 0,
        Value = 1,
        Reference = 2,
        Object = 3,
        Sequence = 4,
    }

    public sealed class SerializationNode
    {
        public SerializationNodeKind Kind;

        /// <summary>Full type name, written when the value's type differs from the declared one.</summary>
        public string TypeName;

        /// <summary>Reference id of an object or sequence (-1 for value types), or the target of a Reference.</summary>
        public int Id = -1;

        /// <summary>Value: a primitive, string or enum number; from JSON a string holding the number's text.</summary>
        public object Value;

        public List<KeyValuePair<string, SerializationNode>> Members;
        public List<SerializationNode> Items;

        public static readonly SerializationNode Null = new SerializationNode { Kind = SerializationNodeKind.Null };
    }
}
