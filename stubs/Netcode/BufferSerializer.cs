// Stand-in for Unity.Netcode.BufferSerializer<T> (Netcode for GameObjects): one API that writes (IsWriter) or reads (IsReader) each value in turn.
using System;
using Unity.Collections;
using static Unity.Netcode.FastBufferWriter;

namespace Unity.Netcode
{
    public partial struct BufferSerializer<TReaderWriter> where TReaderWriter : IReaderWriter
    {
        private TReaderWriter m_Implementation;
        private FastBufferReader m_Reader;
        private FastBufferWriter m_Writer;

        public BufferSerializer(TReaderWriter implementation)
        {
            m_Implementation = implementation;
            m_Reader = implementation.IsReader ? implementation.GetFastBufferReader() : default;
            m_Writer = implementation.IsWriter ? implementation.GetFastBufferWriter() : default;
        }

        public bool IsReader => m_Implementation.IsReader;

        public bool IsWriter => m_Implementation.IsWriter;

        public FastBufferReader GetFastBufferReader() => m_Implementation.GetFastBufferReader();

        public FastBufferWriter GetFastBufferWriter() => m_Implementation.GetFastBufferWriter();

        /// <summary>Reader: are amount bytes left? Writer: can amount more bytes be written?</summary>
        public bool PreCheck(int amount) => IsReader ? m_Reader.TryBeginRead(amount) : m_Writer.TryBeginWrite(amount);

        public void SerializeValue(ref string s, bool oneByteChars = false)
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out s, oneByteChars);
            else
                m_Writer.WriteValueSafe(s, oneByteChars);
        }

        public void SerializeValue(ref byte value)
        {
            if (IsReader)
                m_Reader.ReadByteSafe(out value);
            else
                m_Writer.WriteByteSafe(value);
        }

        public void SerializeValue<T>(ref T value, ForPrimitives unused = default) where T : unmanaged, IComparable, IConvertible, IComparable<T>, IEquatable<T>
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out value);
            else
                m_Writer.WriteValueSafe(value);
        }

        public void SerializeValue<T>(ref T[] value, ForPrimitives unused = default) where T : unmanaged, IComparable, IConvertible, IComparable<T>, IEquatable<T>
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out value);
            else
                m_Writer.WriteValueSafe(value);
        }

        public void SerializeValue<T>(ref T value, ForEnums unused = default) where T : unmanaged, Enum
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out value);
            else
                m_Writer.WriteValueSafe(value);
        }

        public void SerializeValue<T>(ref T[] value, ForEnums unused = default) where T : unmanaged, Enum
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out value);
            else
                m_Writer.WriteValueSafe(value);
        }

        public void SerializeValue<T>(ref T value, ForStructs unused = default) where T : unmanaged, INetworkSerializeByMemcpy
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out value);
            else
                m_Writer.WriteValueSafe(value);
        }

        public void SerializeValue<T>(ref T[] value, ForStructs unused = default) where T : unmanaged, INetworkSerializeByMemcpy
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out value);
            else
                m_Writer.WriteValueSafe(value);
        }

        public void SerializeValue<T>(ref T value, ForNetworkSerializable unused = default) where T : INetworkSerializable, new() => SerializeNetworkSerializable(ref value);

        public void SerializeValue<T>(ref T[] value, ForNetworkSerializable unused = default) where T : INetworkSerializable, new()
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out value);
            else
                m_Writer.WriteValueSafe(value);
        }

        public void SerializeValue<T>(ref T value, ForFixedStrings unused = default) where T : unmanaged, INativeList<byte>, IUTF8Bytes
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out value);
            else
                m_Writer.WriteValueSafe(value);
        }

        public void SerializeValue<T>(ref NativeArray<T> value, Allocator allocator) where T : unmanaged
        {
            if (IsReader)
            {
                if (value.IsCreated)
                    value.Dispose();
                m_Reader.ReadValueSafe(out value, allocator);
            }
            else
            {
                m_Writer.WriteValueSafe(value);
            }
        }

        public void SerializeValue<T>(ref NativeList<T> value, ForGeneral unused = default) where T : unmanaged
        {
            if (IsReader)
                m_Reader.ReadValueSafeInPlace(ref value);
            else
                m_Writer.WriteValueSafe(value);
        }

        /// <summary>Reading fills value in place (a null class instance is created first).</summary>
        public void SerializeNetworkSerializable<T>(ref T value) where T : INetworkSerializable, new()
        {
            if (IsReader && value == null)
                value = new T();
            value.NetworkSerialize(this);
        }

        /// <summary>
        /// Unlike Netcode, where the PreChecked overloads use the unchecked reads and writes and
        /// expect an earlier PreCheck, this stub routes them to the checked SerializeValue calls. A
        /// read still throws past the end, and a write still grows the buffer, whether or not
        /// PreCheck was called.
        /// </summary>
        public void SerializeValuePreChecked(ref string s, bool oneByteChars = false) => SerializeValue(ref s, oneByteChars);

        public void SerializeValuePreChecked(ref byte value) => SerializeValue(ref value);

        public void SerializeValuePreChecked<T>(ref T value, ForPrimitives unused = default) where T : unmanaged, IComparable, IConvertible, IComparable<T>, IEquatable<T> => SerializeValue(ref value);

        public void SerializeValuePreChecked<T>(ref T value, ForEnums unused = default) where T : unmanaged, Enum => SerializeValue(ref value);

        public void SerializeValuePreChecked<T>(ref T value, ForStructs unused = default) where T : unmanaged, INetworkSerializeByMemcpy => SerializeValue(ref value);

        public void SerializeValuePreChecked<T>(ref T value, ForFixedStrings unused = default) where T : unmanaged, INativeList<byte>, IUTF8Bytes => SerializeValue(ref value);
    }
}
