using System.Collections.Generic;

namespace Unity.Netcode
{
    /// <summary>
    /// One change of a NetworkDictionary or NetworkBatchedList: what happened, to which key, the
    /// new value and the one it replaced. Both send their entries and their changes in the same form.
    /// </summary>
    public struct NetworkDictionaryEvent<TKey, TValue>
    {
        public enum EventType : byte
        {
            Add,
            Remove,
            Value,
            Clear
        }

        public EventType Type;
        public TKey Key;
        public TValue Value;
        public TValue PreviousValue;

        internal static void WriteEntry(FastBufferWriter writer, TKey key, TValue value)
        {
            NetworkVariableSerialization<TKey>.Write(writer, ref key);
            NetworkVariableSerialization<TValue>.Write(writer, ref value);
        }

        internal static void ReadEntry(FastBufferReader reader, out TKey key, out TValue value)
        {
            key = default;
            value = default;
            NetworkVariableSerialization<TKey>.Read(reader, ref key);
            NetworkVariableSerialization<TValue>.Read(reader, ref value);
        }

        /// <summary>
        /// Count, then each change's type, key and value.
        /// </summary>
        internal static void WriteChanges(FastBufferWriter writer, List<NetworkDictionaryEvent<TKey, TValue>> changes)
        {
            writer.WriteValueSafe(changes.Count);
            foreach (var change in changes)
            {
                writer.WriteValueSafe((byte)change.Type);
                WriteEntry(writer, change.Key, change.Value);
            }
        }

        /// <summary>
        /// One change as WriteChanges wrote it, without its previous value.
        /// </summary>
        internal static NetworkDictionaryEvent<TKey, TValue> ReadChange(FastBufferReader reader)
        {
            reader.ReadValueSafe(out byte type);
            ReadEntry(reader, out var key, out var value);
            return new NetworkDictionaryEvent<TKey, TValue> { Type = (EventType)type, Key = key, Value = value };
        }
    }
}
