// Stand-in for Unity.Netcode.NetworkVariableSerialization<T> (Netcode for GameObjects): how values of T are written, read, compared and copied.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Unity.Collections;

namespace Unity.Netcode
{
    public static class NetworkVariableSerialization<T>
    {
        public delegate void WriteDelegate(FastBufferWriter writer, ref T value);

        public delegate void ReadDelegate(FastBufferReader reader, ref T value);

        public delegate bool EqualsDelegate(ref T a, ref T b);

        internal static WriteDelegate Writer;
        internal static ReadDelegate Reader;
        internal static EqualsDelegate Equality;

        public static void Write(FastBufferWriter writer, ref T value)
        {
            if (Writer == null)
                NetworkVariableSerializationTypedInitializers.InitializeDefault<T>();
            Writer(writer, ref value);
        }

        public static void Read(FastBufferReader reader, ref T value)
        {
            if (Reader == null)
                NetworkVariableSerializationTypedInitializers.InitializeDefault<T>();
            Reader(reader, ref value);
        }

        public static bool AreEqual(ref T a, ref T b)
        {
            if (Equality == null)
                NetworkVariableSerializationTypedInitializers.InitializeDefault<T>();
            return Equality(ref a, ref b);
        }

        /// <summary>A deep copy made by a write/read round trip (so lists and serializable classes are not shared).</summary>
        public static void Duplicate(in T value, ref T duplicatedValue)
        {
            if (value == null || typeof(T).IsValueType && !RuntimeHelpers.IsReferenceOrContainsReferences<T>())
            {
                duplicatedValue = value;
                return;
            }
            try
            {
                using var writer = new FastBufferWriter(256, Allocator.Temp, int.MaxValue);
                var copy = value;
                Write(writer, ref copy);
                using var reader = new FastBufferReader(writer, Allocator.Temp);
                var duplicate = default(T);
                Read(reader, ref duplicate);
                duplicatedValue = duplicate;
            }
            catch (ArgumentException)
            {
                // No serializer for this type: the copy shares the value, as an unserializable type has no wire form to copy through.
                duplicatedValue = value;
            }
        }
    }
}
