// Stand-in for Unity.Netcode.FastBufferWriter (Netcode for GameObjects): writes values to a growable byte buffer (raw little-endian bytes).
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Unity.Collections;

namespace Unity.Netcode
{
    public partial struct FastBufferWriter : IDisposable
    {
        public struct ForPrimitives
        {
        }

        public struct ForEnums
        {
        }

        public struct ForStructs
        {
        }

        public struct ForNetworkSerializable
        {
        }

        public struct ForFixedStrings
        {
        }

        public struct ForGeneral
        {
        }

        /// <summary>Shared by every copy of the writer, as the native handle is in Netcode.</summary>
        internal sealed class State
        {
            public byte[] Buffer;
            public int Position;
            public int Length;
            public int MaxCapacity;
        }

        internal State m_State;

        /// <summary>
        /// allocator is ignored and the buffer is a managed array. Netcode allocates native memory
        /// with it, and Dispose must free that memory.
        /// </summary>
        public FastBufferWriter(int size, Allocator allocator, int maxSize = -1)
        {
            if (size < 0)
                throw new ArgumentOutOfRangeException(nameof(size));
            m_State = new State { Buffer = new byte[size], MaxCapacity = maxSize < size ? size : maxSize };
        }

        private State S => m_State ?? throw new ObjectDisposedException(nameof(FastBufferWriter));

        public bool IsInitialized => m_State != null;

        public int Position => S.Position;

        public int Capacity => S.Buffer.Length;

        public int MaxCapacity => S.MaxCapacity;

        public int Length => Math.Max(S.Position, S.Length);

        /// <summary>
        /// This clears only this struct copy's reference, so other copies keep writing to the
        /// shared state. Netcode's Dispose frees the buffer that all copies share.
        /// </summary>
        public void Dispose()
        {
            m_State = null;
        }

        public void Seek(int where)
        {
            var s = S;
            s.Length = Math.Max(s.Length, s.Position);
            if (where < 0 || where > s.Length)
                throw new ArgumentOutOfRangeException(nameof(where));
            s.Position = where;
        }

        public void Truncate(int where = -1)
        {
            var s = S;
            if (where == -1)
                where = s.Position;
            s.Position = Math.Min(s.Position, where);
            s.Length = where;
        }

        /// <summary>
        /// Grows the buffer up to MaxCapacity as in Netcode but marks nothing. The unchecked
        /// WriteValue and WriteByte here reserve their own room, so they work without this call.
        /// </summary>
        public bool TryBeginWrite(int bytes) => Reserve(bytes, false);

        public bool TryBeginWriteValue<T>(in T value) where T : unmanaged => Reserve(Unsafe.SizeOf<T>(), false);

        /// <summary>Makes room for count more bytes, growing up to MaxCapacity.</summary>
        private bool Reserve(int count, bool throwOnOverflow = true)
        {
            var s = S;
            var needed = s.Position + count;
            if (needed <= s.Buffer.Length)
                return true;
            if (needed > s.MaxCapacity)
            {
                if (throwOnOverflow)
                    throw new OverflowException("Writing past the end of the buffer");
                return false;
            }
            var size = Math.Min(Math.Max(needed, s.Buffer.Length * 2), s.MaxCapacity);
            Array.Resize(ref s.Buffer, size);
            return true;
        }

        public byte[] ToArray()
        {
            var result = new byte[Length];
            Array.Copy(S.Buffer, result, result.Length);
            return result;
        }

        internal ReadOnlySpan<byte> WrittenSpan => new ReadOnlySpan<byte>(S.Buffer, 0, Length);

        internal void WriteRaw<T>(in T value) where T : unmanaged
        {
            var size = Unsafe.SizeOf<T>();
            Reserve(size);
            Unsafe.WriteUnaligned(ref S.Buffer[m_State.Position], value);
            m_State.Position += size;
        }

        public void WriteByte(byte value) => WriteRaw(value);

        public void WriteByteSafe(byte value) => WriteRaw(value);

        public void WriteBytes(byte[] value, int size = -1, int offset = 0) => WriteBytesSafe(value, size, offset);

        public void WriteBytesSafe(byte[] value, int size = -1, int offset = 0)
        {
            if (size == -1)
                size = value.Length - offset;
            Reserve(size);
            Array.Copy(value, offset, S.Buffer, m_State.Position, size);
            m_State.Position += size;
        }

        public void WriteBytesSafe(NativeArray<byte> value, int size = -1, int offset = 0)
        {
            if (size == -1)
                size = value.Length - offset;
            Reserve(size);
            value.AsSpan().Slice(offset, size).CopyTo(S.Buffer.AsSpan(m_State.Position));
            m_State.Position += size;
        }

        public void CopyFrom(FastBufferWriter other) => WriteBytesSafe(other.ToArray());

        public void CopyTo(FastBufferWriter other) => other.WriteBytesSafe(ToArray());

        // ---- strings

        /// <summary>uint character count, then UTF-16 code units (or one byte per char if oneByteChars).</summary>
        public void WriteValueSafe(string s, bool oneByteChars = false)
        {
            s ??= string.Empty;
            WriteRaw((uint)s.Length);
            foreach (var c in s)
            {
                if (oneByteChars)
                    WriteRaw((byte)c);
                else
                    WriteRaw(c);
            }
        }

        public void WriteValue(string s, bool oneByteChars = false) => WriteValueSafe(s, oneByteChars);

        // ---- unmanaged values

        public void WriteValueSafe<T>(in T value, ForPrimitives unused = default) where T : unmanaged, IComparable, IConvertible, IComparable<T>, IEquatable<T> => WriteRaw(value);

        public void WriteValueSafe<T>(in T value, ForEnums unused = default) where T : unmanaged, Enum => WriteRaw(value);

        public void WriteValueSafe<T>(in T value, ForStructs unused = default) where T : unmanaged, INetworkSerializeByMemcpy => WriteRaw(value);

        public void WriteValueSafe<T>(in T value, ForNetworkSerializable unused = default) where T : INetworkSerializable => WriteNetworkSerializable(value);

        /// <summary>int byte length, then the UTF-8 bytes.</summary>
        public unsafe void WriteValueSafe<T>(in T value, ForFixedStrings unused = default) where T : unmanaged, INativeList<byte>, IUTF8Bytes
        {
            var copy = value;
            var length = copy.Length;
            WriteRaw(length);
            Reserve(length);
            new ReadOnlySpan<byte>(copy.GetUnsafePtr(), length).CopyTo(S.Buffer.AsSpan(m_State.Position));
            m_State.Position += length;
        }

        public void WriteValue<T>(in T value, ForPrimitives unused = default) where T : unmanaged, IComparable, IConvertible, IComparable<T>, IEquatable<T> => WriteRaw(value);

        public void WriteValue<T>(in T value, ForEnums unused = default) where T : unmanaged, Enum => WriteRaw(value);

        public void WriteValue<T>(in T value, ForStructs unused = default) where T : unmanaged, INetworkSerializeByMemcpy => WriteRaw(value);

        public void WriteValue<T>(in T value, ForNetworkSerializable unused = default) where T : INetworkSerializable => WriteNetworkSerializable(value);

        public void WriteValue<T>(in T value, ForFixedStrings unused = default) where T : unmanaged, INativeList<byte>, IUTF8Bytes => WriteValueSafe(value);

        // ---- arrays: int count, then the elements

        public void WriteValueSafe<T>(T[] value, ForPrimitives unused = default) where T : unmanaged, IComparable, IConvertible, IComparable<T>, IEquatable<T> => WriteUnmanagedArray(value);

        public void WriteValueSafe<T>(T[] value, ForEnums unused = default) where T : unmanaged, Enum => WriteUnmanagedArray(value);

        public void WriteValueSafe<T>(T[] value, ForStructs unused = default) where T : unmanaged, INetworkSerializeByMemcpy => WriteUnmanagedArray(value);

        public void WriteValueSafe<T>(T[] value, ForNetworkSerializable unused = default) where T : INetworkSerializable
        {
            WriteRaw(value.Length);
            foreach (var item in value)
                WriteNetworkSerializable(item);
        }

        public void WriteValueSafe<T>(T[] value, ForFixedStrings unused = default) where T : unmanaged, INativeList<byte>, IUTF8Bytes
        {
            WriteRaw(value.Length);
            foreach (var item in value)
                WriteValueSafe(item);
        }

        public void WriteValue<T>(T[] value, ForPrimitives unused = default) where T : unmanaged, IComparable, IConvertible, IComparable<T>, IEquatable<T> => WriteUnmanagedArray(value);

        public void WriteValue<T>(T[] value, ForStructs unused = default) where T : unmanaged, INetworkSerializeByMemcpy => WriteUnmanagedArray(value);

        /// <summary>int count, then each element as NetworkVariableSerialization&lt;T&gt; writes it.</summary>
        public void WriteValueSafe<T>(NativeArray<T> value, ForGeneral unused = default) where T : unmanaged
        {
            WriteRaw(value.Length);
            for (var i = 0; i < value.Length; i++)
            {
                var item = value[i];
                NetworkVariableSerialization<T>.Write(this, ref item);
            }
        }

        public void WriteValueSafe<T>(NativeList<T> value, ForGeneral unused = default) where T : unmanaged => WriteValueSafe(value.AsArray());

        private void WriteUnmanagedArray<T>(T[] value) where T : unmanaged
        {
            WriteRaw(value.Length);
            WriteSpan<T>(value);
        }

        private void WriteSpan<T>(ReadOnlySpan<T> items) where T : unmanaged
        {
            var bytes = MemoryMarshal.AsBytes(items);
            Reserve(bytes.Length);
            bytes.CopyTo(S.Buffer.AsSpan(m_State.Position));
            m_State.Position += bytes.Length;
        }

        public void WriteNetworkSerializable<T>(in T value) where T : INetworkSerializable
        {
            var copy = value;
            copy.NetworkSerialize(new BufferSerializer<BufferSerializerWriter>(new BufferSerializerWriter(this)));
        }

        public void WriteNetworkSerializable<T>(T[] array, int count = -1, int offset = 0) where T : INetworkSerializable
        {
            if (count == -1)
                count = array.Length - offset;
            WriteRaw(count);
            for (var i = 0; i < count; i++)
                WriteNetworkSerializable(array[offset + i]);
        }

        public static int GetWriteSize(string s, bool oneByteChars = false) => sizeof(uint) + (s?.Length ?? 0) * (oneByteChars ? 1 : sizeof(char));

        public static int GetWriteSize<T>(in T value, ForStructs unused = default) where T : unmanaged, INetworkSerializeByMemcpy => Unsafe.SizeOf<T>();

        public static int GetWriteSize<T>(in T value) where T : unmanaged => Unsafe.SizeOf<T>();

        public static int GetWriteSize<T>() where T : unmanaged => Unsafe.SizeOf<T>();

        public static int GetWriteSize<T>(T[] array, int count = -1, int offset = 0) where T : unmanaged =>
            sizeof(int) + (count == -1 ? array.Length - offset : count) * Unsafe.SizeOf<T>();

        public static int GetWriteSize<T>(in T value, ForFixedStrings unused = default) where T : unmanaged, INativeList<byte>, IUTF8Bytes =>
            sizeof(int) + value.Length;
    }
}
