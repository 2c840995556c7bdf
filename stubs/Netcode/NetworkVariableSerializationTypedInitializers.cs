// Stand-in for Unity.Netcode.NetworkVariableSerializationTypedInitializers (Netcode for GameObjects): registers per-type serializers and equality checks, as the generated __GEN code calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Unity.Collections;

namespace Unity.Netcode
{
    public static class NetworkVariableSerializationTypedInitializers
    {
        public static void InitializeSerializer_UnmanagedByMemcpy<T>() where T : unmanaged
        {
            NetworkVariableSerialization<T>.Writer = (FastBufferWriter writer, ref T value) => writer.WriteRaw(value);
            NetworkVariableSerialization<T>.Reader = (FastBufferReader reader, ref T value) => value = reader.ReadRaw<T>();
        }

        public static void InitializeSerializer_UnmanagedINetworkSerializable<T>() where T : unmanaged, INetworkSerializable
        {
            NetworkVariableSerialization<T>.Writer = (FastBufferWriter writer, ref T value) => writer.WriteNetworkSerializable(value);
            NetworkVariableSerialization<T>.Reader = (FastBufferReader reader, ref T value) => reader.ReadNetworkSerializable(out value);
        }

        public static void InitializeSerializer_ManagedINetworkSerializable<T>() where T : class, INetworkSerializable, new()
        {
            NetworkVariableSerialization<T>.Writer = (FastBufferWriter writer, ref T value) =>
            {
                // The flag written here is true when a value is present, the inverse of Netcode's
                // managed serializer, which writes true for null.
                writer.WriteRaw(value != null);
                if (value != null)
                    writer.WriteNetworkSerializable(value);
            };
            NetworkVariableSerialization<T>.Reader = (FastBufferReader reader, ref T value) =>
            {
                if (!reader.ReadRaw<bool>())
                {
                    value = null;
                    return;
                }
                value ??= new T();
                reader.ReadNetworkSerializableInPlace(ref value);
            };
        }

        public static void InitializeSerializer_FixedString<T>() where T : unmanaged, INativeList<byte>, IUTF8Bytes
        {
            NetworkVariableSerialization<T>.Writer = (FastBufferWriter writer, ref T value) => writer.WriteValueSafe(value);
            NetworkVariableSerialization<T>.Reader = (FastBufferReader reader, ref T value) => reader.ReadValueSafe(out value);
        }

        public static void InitializeSerializer_ManagedString()
        {
            NetworkVariableSerialization<string>.Writer = (FastBufferWriter writer, ref string value) =>
            {
                writer.WriteRaw(value != null);
                if (value != null)
                    writer.WriteValueSafe(value);
            };
            NetworkVariableSerialization<string>.Reader = (FastBufferReader reader, ref string value) =>
            {
                value = null;
                if (reader.ReadRaw<bool>())
                    reader.ReadValueSafe(out value);
            };
        }

        /// <summary>bool present, int count, then each element with its own registered serializer.</summary>
        public static void InitializeSerializer_List<T>()
        {
            NetworkVariableSerialization<List<T>>.Writer = (FastBufferWriter writer, ref List<T> value) =>
            {
                writer.WriteRaw(value != null);
                if (value == null)
                    return;
                writer.WriteRaw(value.Count);
                for (var i = 0; i < value.Count; i++)
                {
                    var item = value[i];
                    NetworkVariableSerialization<T>.Write(writer, ref item);
                }
            };
            NetworkVariableSerialization<List<T>>.Reader = (FastBufferReader reader, ref List<T> value) =>
            {
                if (!reader.ReadRaw<bool>())
                {
                    value = null;
                    return;
                }
                var count = reader.ReadRaw<int>();
                value ??= new List<T>(count);
                value.Clear();
                for (var i = 0; i < count; i++)
                {
                    T item = default;
                    NetworkVariableSerialization<T>.Read(reader, ref item);
                    value.Add(item);
                }
            };
        }

        public static void InitializeSerializer_Dictionary<TKey, TVal>()
        {
            NetworkVariableSerialization<Dictionary<TKey, TVal>>.Writer = (FastBufferWriter writer, ref Dictionary<TKey, TVal> value) =>
            {
                writer.WriteRaw(value != null);
                if (value == null)
                    return;
                writer.WriteRaw(value.Count);
                foreach (var pair in value)
                {
                    var key = pair.Key;
                    var val = pair.Value;
                    NetworkVariableSerialization<TKey>.Write(writer, ref key);
                    NetworkVariableSerialization<TVal>.Write(writer, ref val);
                }
            };
            NetworkVariableSerialization<Dictionary<TKey, TVal>>.Reader = (FastBufferReader reader, ref Dictionary<TKey, TVal> value) =>
            {
                if (!reader.ReadRaw<bool>())
                {
                    value = null;
                    return;
                }
                var count = reader.ReadRaw<int>();
                value ??= new Dictionary<TKey, TVal>(count);
                value.Clear();
                for (var i = 0; i < count; i++)
                {
                    TKey key = default;
                    TVal val = default;
                    NetworkVariableSerialization<TKey>.Read(reader, ref key);
                    NetworkVariableSerialization<TVal>.Read(reader, ref val);
                    value[key] = val;
                }
            };
        }

        public static void InitializeEqualityChecker_UnmanagedIEquatable<T>() where T : unmanaged, IEquatable<T>
        {
            NetworkVariableSerialization<T>.Equality = (ref T a, ref T b) => a.Equals(b);
        }

        /// <summary>Compares the raw bytes of the two values.</summary>
        public static void InitializeEqualityChecker_UnmanagedValueEquals<T>() where T : unmanaged
        {
            NetworkVariableSerialization<T>.Equality = (ref T a, ref T b) =>
                MemoryMarshal.AsBytes(MemoryMarshal.CreateReadOnlySpan(ref a, 1)).SequenceEqual(MemoryMarshal.AsBytes(MemoryMarshal.CreateReadOnlySpan(ref b, 1)));
        }

        public static void InitializeEqualityChecker_ManagedIEquatable<T>() where T : class, IEquatable<T>
        {
            NetworkVariableSerialization<T>.Equality = (ref T a, ref T b) => a == null ? b == null : a.Equals(b);
        }

        public static void InitializeEqualityChecker_ManagedClassEquals<T>() where T : class
        {
            NetworkVariableSerialization<T>.Equality = (ref T a, ref T b) => ReferenceEquals(a, b);
        }

        /// <summary>Element by element, so the same items in another order count as a change.</summary>
        public static void InitializeEqualityChecker_List<T>()
        {
            NetworkVariableSerialization<List<T>>.Equality = (ref List<T> a, ref List<T> b) =>
            {
                if (a == null || b == null)
                    return a == null && b == null;
                if (a.Count != b.Count)
                    return false;
                for (var i = 0; i < a.Count; i++)
                {
                    var x = a[i];
                    var y = b[i];
                    if (!NetworkVariableSerialization<T>.AreEqual(ref x, ref y))
                        return false;
                }
                return true;
            };
        }

        public static void InitializeEqualityChecker_Dictionary<TKey, TVal>()
        {
            NetworkVariableSerialization<Dictionary<TKey, TVal>>.Equality = (ref Dictionary<TKey, TVal> a, ref Dictionary<TKey, TVal> b) =>
            {
                if (a == null || b == null)
                    return a == null && b == null;
                if (a.Count != b.Count)
                    return false;
                foreach (var pair in a)
                {
                    if (!b.TryGetValue(pair.Key, out var other))
                        return false;
                    var x = pair.Value;
                    if (!NetworkVariableSerialization<TVal>.AreEqual(ref x, ref other))
                        return false;
                }
                return true;
            };
        }

        /// <summary>
        /// Picks a serializer and an equality check for a type that no generated initializer registered,
        /// the way Netcode's code generation would have chosen them.
        /// </summary>
        internal static void InitializeDefault<T>()
        {
            var type = typeof(T);
            var self = typeof(NetworkVariableSerializationTypedInitializers);
            void Call(string name, params Type[] args) =>
                self.GetMethod(name, BindingFlags.Public | BindingFlags.Static).MakeGenericMethod(args).Invoke(null, null);

            if (NetworkVariableSerialization<T>.Writer == null)
            {
                // Any struct without reference fields reaches the byte-for-byte copy below, which
                // Netcode only generates for built-in unmanaged types and types marked
                // INetworkSerializeByMemcpy.
                if (type == typeof(string))
                    InitializeSerializer_ManagedString();
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    Call(nameof(InitializeSerializer_List), type.GetGenericArguments());
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                    Call(nameof(InitializeSerializer_Dictionary), type.GetGenericArguments());
                else if (typeof(INetworkSerializable).IsAssignableFrom(type) && type.IsValueType)
                {
                    NetworkVariableSerialization<T>.Writer = (FastBufferWriter writer, ref T value) =>
                        ((INetworkSerializable)value).NetworkSerialize(new BufferSerializer<BufferSerializerWriter>(new BufferSerializerWriter(writer)));
                    NetworkVariableSerialization<T>.Reader = (FastBufferReader reader, ref T value) =>
                    {
                        object boxed = default(T);
                        ((INetworkSerializable)boxed).NetworkSerialize(new BufferSerializer<BufferSerializerReader>(new BufferSerializerReader(reader)));
                        value = (T)boxed;
                    };
                }
                else if (typeof(INetworkSerializable).IsAssignableFrom(type))
                    Call(nameof(InitializeSerializer_ManagedINetworkSerializable), type);
                else if (type.IsValueType && !RuntimeHelpers.IsReferenceOrContainsReferences<T>())
                    Call(nameof(InitializeSerializer_UnmanagedByMemcpy), type);
                else
                {
                    // Netcode would have refused to generate code for this type: using it on the wire fails, holding it does not.
                    var message = $"Serialization has not been generated for type {type.FullName}.";
                    // This stub throws as soon as such a value is written or read; Netcode's
                    // fallback first uses the UserNetworkVariableSerialization callbacks when all
                    // of them are set.
                    NetworkVariableSerialization<T>.Writer = (FastBufferWriter writer, ref T value) => throw new ArgumentException(message);
                    NetworkVariableSerialization<T>.Reader = (FastBufferReader reader, ref T value) => throw new ArgumentException(message);
                }
            }

            // Apart from lists and dictionaries, this stub compares with
            // EqualityComparer<T>.Default, so a class's own Equals override decides; Netcode
            // compares a class without IEquatable by reference and an unmanaged struct without it
            // by its bytes.
            if (NetworkVariableSerialization<T>.Equality == null)
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    Call(nameof(InitializeEqualityChecker_List), type.GetGenericArguments());
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                    Call(nameof(InitializeEqualityChecker_Dictionary), type.GetGenericArguments());
                else
                    NetworkVariableSerialization<T>.Equality = (ref T a, ref T b) => EqualityComparer<T>.Default.Equals(a, b);
            }
        }
    }
}
