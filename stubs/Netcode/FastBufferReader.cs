// Stand-in for Unity.Netcode.FastBufferReader (Netcode for GameObjects): reads values back from bytes written by FastBufferWriter.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Unity.Collections;
using static Unity.Netcode.FastBufferWriter;

namespace Unity.Netcode
{
    public partial struct FastBufferReader : IDisposable
    {
        /// <summary>Shared by every copy of the reader, as the native handle is in Netcode.</summary>
        internal sealed class State
        {
            public byte[] Buffer;
            public int Offset;
            public int Position;
            public int Length;
        }

        internal State m_State;

        /// <summary>
        /// copyAllocator is ignored and the bytes always go into a new managed array. Netcode
        /// instead allocates its copy with that allocator.
        /// </summary>
        public FastBufferReader(byte[] buffer, Allocator copyAllocator, int length = -1, int offset = 0)
        {
            if (buffer == null)
                throw new ArgumentNullException(nameof(buffer));
            m_State = Copy(buffer, offset, length == -1 ? buffer.Length - offset : length);
        }

        /// <summary>
        /// copyAllocator is ignored here and the bytes are always copied. In Netcode,
        /// Allocator.None reads the given native buffer in place.
        /// </summary>
        public FastBufferReader(NativeArray<byte> buffer, Allocator copyAllocator, int length = -1, int offset = 0)
        {
            m_State = Copy(buffer.ToArray(), offset, length == -1 ? buffer.Length - offset : length);
        }

        public FastBufferReader(ArraySegment<byte> buffer, Allocator copyAllocator, int length = -1, int offset = 0)
        {
            m_State = Copy(buffer.ToArray(), offset, length == -1 ? buffer.Count - offset : length);
        }

        public FastBufferReader(FastBufferWriter writer, Allocator copyAllocator, int length = -1, int offset = 0)
        {
            var bytes = writer.ToArray();
            m_State = Copy(bytes, offset, length == -1 ? bytes.Length - offset : length);
        }

        public FastBufferReader(FastBufferReader reader, Allocator copyAllocator, int length = -1, int offset = 0)
        {
            var s = reader.S;
            m_State = Copy(s.Buffer, s.Offset + offset, length == -1 ? s.Length - offset : length);
        }

        private static State Copy(byte[] source, int offset, int length)
        {
            var buffer = new byte[length];
            Array.Copy(source, offset, buffer, 0, length);
            return new State { Buffer = buffer, Length = length };
        }

        private State S => m_State ?? throw new ObjectDisposedException(nameof(FastBufferReader));

        public bool IsInitialized => m_State != null;

        public int Position => S.Position;

        public int Length => S.Length;

        /// <summary>
        /// This clears only this struct copy's reference, so other copies of the reader keep
        /// reading the shared state. Netcode's Dispose frees the one buffer that all copies share.
        /// </summary>
        public void Dispose()
        {
            m_State = null;
        }

        public void Seek(int where)
        {
            if (where < 0 || where > S.Length)
                throw new ArgumentOutOfRangeException(nameof(where));
            m_State.Position = where;
        }

        /// <summary>
        /// Only tests whether the bytes remain and marks nothing. Netcode's TryBeginRead also sets
        /// how far the unchecked ReadValue and ReadByte may go, whereas here those calls check
        /// bounds on their own.
        /// </summary>
        public bool TryBeginRead(int bytes) => S.Position + bytes <= m_State.Length;

        public bool TryBeginReadValue<T>(in T value) where T : unmanaged => TryBeginRead(Unsafe.SizeOf<T>());

        public byte[] ToArray()
        {
            var result = new byte[S.Length];
            Array.Copy(m_State.Buffer, m_State.Offset, result, 0, m_State.Length);
            return result;
        }

        private void Check(int count)
        {
            if (S.Position + count > m_State.Length)
                throw new OverflowException("Reading past the end of the buffer");
        }

        internal T ReadRaw<T>() where T : unmanaged
        {
            var size = Unsafe.SizeOf<T>();
            Check(size);
            var value = Unsafe.ReadUnaligned<T>(ref m_State.Buffer[m_State.Offset + m_State.Position]);
            m_State.Position += size;
            return value;
        }

        public void ReadByte(out byte value) => value = ReadRaw<byte>();

        public void ReadByteSafe(out byte value) => value = ReadRaw<byte>();

        public void ReadBytes(ref byte[] value, int size, int offset = 0) => ReadBytesSafe(ref value, size, offset);

        public void ReadBytesSafe(ref byte[] value, int size, int offset = 0)
        {
            Check(size);
            value ??= new byte[offset + size];
            Array.Copy(m_State.Buffer, m_State.Offset + m_State.Position, value, offset, size);
            m_State.Position += size;
        }

        // ---- strings

        public void ReadValueSafe(out string s, bool oneByteChars = false)
        {
            var length = (int)ReadRaw<uint>();
            Check(length * (oneByteChars ? 1 : sizeof(char)));
            var chars = new char[length];
            for (var i = 0; i < length; i++)
                chars[i] = oneByteChars ? (char)ReadRaw<byte>() : ReadRaw<char>();
            s = new string(chars);
        }

        public void ReadValue(out string s, bool oneByteChars = false) => ReadValueSafe(out s, oneByteChars);

        // ---- unmanaged values

        public void ReadValueSafe<T>(out T value, ForPrimitives unused = default) where T : unmanaged, IComparable, IConvertible, IComparable<T>, IEquatable<T> => value = ReadRaw<T>();

        public void ReadValueSafe<T>(out T value, ForEnums unused = default) where T : unmanaged, Enum => value = ReadRaw<T>();

        public void ReadValueSafe<T>(out T value, ForStructs unused = default) where T : unmanaged, INetworkSerializeByMemcpy => value = ReadRaw<T>();

        public void ReadValueSafe<T>(out T value, ForNetworkSerializable unused = default) where T : INetworkSerializable, new() => ReadNetworkSerializable(out value);

        public unsafe void ReadValueSafe<T>(out T value, ForFixedStrings unused = default) where T : unmanaged, INativeList<byte>, IUTF8Bytes
        {
            var length = ReadRaw<int>();
            Check(length);
            value = default;
            if (!value.TryResize(length, NativeArrayOptions.UninitializedMemory))
                throw new OverflowException($"A string of {length} bytes does not fit in {typeof(T).Name}");
            new ReadOnlySpan<byte>(m_State.Buffer, m_State.Offset + m_State.Position, length).CopyTo(new Span<byte>(value.GetUnsafePtr(), length));
            m_State.Position += length;
        }

        public void ReadValue<T>(out T value, ForPrimitives unused = default) where T : unmanaged, IComparable, IConvertible, IComparable<T>, IEquatable<T> => value = ReadRaw<T>();

        public void ReadValue<T>(out T value, ForEnums unused = default) where T : unmanaged, Enum => value = ReadRaw<T>();

        public void ReadValue<T>(out T value, ForStructs unused = default) where T : unmanaged, INetworkSerializeByMemcpy => value = ReadRaw<T>();

        public void ReadValue<T>(out T value, ForNetworkSerializable unused = default) where T : INetworkSerializable, new() => ReadNetworkSerializable(out value);

        public void ReadValue<T>(out T value, ForFixedStrings unused = default) where T : unmanaged, INativeList<byte>, IUTF8Bytes => ReadValueSafe(out value);

        // ---- arrays: int count, then the elements

        public void ReadValueSafe<T>(out T[] value, ForPrimitives unused = default) where T : unmanaged, IComparable, IConvertible, IComparable<T>, IEquatable<T> => value = ReadUnmanagedArray<T>();

        public void ReadValueSafe<T>(out T[] value, ForEnums unused = default) where T : unmanaged, Enum => value = ReadUnmanagedArray<T>();

        public void ReadValueSafe<T>(out T[] value, ForStructs unused = default) where T : unmanaged, INetworkSerializeByMemcpy => value = ReadUnmanagedArray<T>();

        public void ReadValueSafe<T>(out T[] value, ForNetworkSerializable unused = default) where T : INetworkSerializable, new()
        {
            var count = ReadRaw<int>();
            value = new T[count];
            for (var i = 0; i < count; i++)
                ReadNetworkSerializable(out value[i]);
        }

        public void ReadValueSafe<T>(out T[] value, ForFixedStrings unused = default) where T : unmanaged, INativeList<byte>, IUTF8Bytes
        {
            var count = ReadRaw<int>();
            value = new T[count];
            for (var i = 0; i < count; i++)
                ReadValueSafe(out value[i]);
        }

        public void ReadValue<T>(out T[] value, ForPrimitives unused = default) where T : unmanaged, IComparable, IConvertible, IComparable<T>, IEquatable<T> => value = ReadUnmanagedArray<T>();

        public void ReadValue<T>(out T[] value, ForStructs unused = default) where T : unmanaged, INetworkSerializeByMemcpy => value = ReadUnmanagedArray<T>();

        public void ReadValueSafe<T>(out NativeArray<T> value, Allocator allocator) where T : unmanaged
        {
            var count = ReadRaw<int>();
            value = new NativeArray<T>(count, allocator);
            for (var i = 0; i < count; i++)
            {
                T item = default;
                NetworkVariableSerialization<T>.Read(this, ref item);
                value[i] = item;
            }
        }

        public void ReadValueSafeInPlace<T>(ref NativeList<T> value, ForGeneral unused = default) where T : unmanaged
        {
            var count = ReadRaw<int>();
            if (!value.IsCreated)
                value = new NativeList<T>(Math.Max(count, 1), Allocator.Persistent);
            value.Clear();
            for (var i = 0; i < count; i++)
            {
                T item = default;
                NetworkVariableSerialization<T>.Read(this, ref item);
                value.Add(item);
            }
        }

        private T[] ReadUnmanagedArray<T>() where T : unmanaged
        {
            var count = ReadRaw<int>();
            var bytes = count * Unsafe.SizeOf<T>();
            Check(bytes);
            var result = new T[count];
            new ReadOnlySpan<byte>(m_State.Buffer, m_State.Offset + m_State.Position, bytes).CopyTo(MemoryMarshal.AsBytes(result.AsSpan()));
            m_State.Position += bytes;
            return result;
        }

        public void ReadNetworkSerializable<T>(out T value) where T : INetworkSerializable, new()
        {
            value = new T();
            value.NetworkSerialize(new BufferSerializer<BufferSerializerReader>(new BufferSerializerReader(this)));
        }

        public void ReadNetworkSerializableInPlace<T>(ref T value) where T : INetworkSerializable
        {
            value.NetworkSerialize(new BufferSerializer<BufferSerializerReader>(new BufferSerializerReader(this)));
        }

        public void ReadNetworkSerializable<T>(out T[] value) where T : INetworkSerializable, new()
        {
            var count = ReadRaw<int>();
            value = new T[count];
            for (var i = 0; i < count; i++)
                ReadNetworkSerializable(out value[i]);
        }
    }
}
