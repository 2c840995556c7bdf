// Stand-in for Unity.Collections.FixedString64Bytes (com.unity.collections): up to 61 UTF-8 bytes stored inline in a 64-byte struct.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Unity.Collections
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 64)]
    public unsafe struct FixedString64Bytes : INativeList<byte>, IUTF8Bytes, IEquatable<FixedString64Bytes>, IComparable<FixedString64Bytes>, IEquatable<string>
    {
        public const int utf8MaxLengthInBytes = 61;

        internal ushort utf8LengthInBytes;
        internal fixed byte bytes[62];

        public FixedString64Bytes(string source)
        {
            this = default;
            if (FixedStringMethods.CopyFrom(ref this, source) != CopyError.None)
                throw new ArgumentException($"Value '{source}' is too long to fit in a FixedString64Bytes.");
        }

        public static implicit operator FixedString64Bytes(string b) => new FixedString64Bytes(b);

        // Widening copy: every FixedString32Bytes fits.
        public static implicit operator FixedString64Bytes(in FixedString32Bytes fs) => new FixedString64Bytes(fs.ToString());

        public int Length
        {
            get => utf8LengthInBytes;
            set
            {
                if (!TryResize(value))
                    throw new ArgumentOutOfRangeException(nameof(value));
            }
        }

        public int Capacity
        {
            get => utf8MaxLengthInBytes;
            set
            {
                if (value > utf8MaxLengthInBytes)
                    throw new ArgumentOutOfRangeException(nameof(value));
            }
        }

        public bool IsEmpty => utf8LengthInBytes == 0;

        public string Value => ToString();

        public byte this[int index]
        {
            get
            {
                CheckIndex(index);
                return bytes[index];
            }
            set
            {
                CheckIndex(index);
                bytes[index] = value;
            }
        }

        private void CheckIndex(int index)
        {
            if ((uint)index >= utf8LengthInBytes)
                throw new IndexOutOfRangeException($"Index {index} is out of range of '{utf8LengthInBytes}' Length.");
        }

        public ref byte ElementAt(int index)
        {
            CheckIndex(index);
            fixed (byte* p = bytes)
                return ref p[index];
        }

        public byte* GetUnsafePtr()
        {
            fixed (byte* p = bytes)
                return p;
        }

        /// <summary>
        /// Shrinking leaves the dropped bytes in place and only zeroes the byte at newLength;
        /// Unity's version also zeroes them under ClearMemory. For example, going from 10 down to 4
        /// clears bytes 4 to 9 there, but only byte 4 here.
        /// </summary>
        public bool TryResize(int newLength, NativeArrayOptions clearOptions = NativeArrayOptions.ClearMemory)
        {
            if (newLength < 0 || newLength > utf8MaxLengthInBytes)
                return false;
            if (clearOptions == NativeArrayOptions.ClearMemory)
                for (var i = utf8LengthInBytes; i < newLength; i++)
                    bytes[i] = 0;
            utf8LengthInBytes = (ushort)newLength;
            bytes[newLength] = 0;
            return true;
        }

        public void Clear() => Length = 0;

        public FormatError Append(string s) => FixedStringMethods.Append(ref this, s);

        public override string ToString()
        {
            fixed (byte* p = bytes)
                return Encoding.UTF8.GetString(p, utf8LengthInBytes);
        }

        public bool Equals(FixedString64Bytes other)
        {
            if (utf8LengthInBytes != other.utf8LengthInBytes)
                return false;
            for (var i = 0; i < utf8LengthInBytes; i++)
                if (bytes[i] != other.bytes[i])
                    return false;
            return true;
        }

        public bool Equals(string other) => ToString().Equals(other);

        public override bool Equals(object obj) => obj switch
        {
            FixedString64Bytes fs => Equals(fs),
            string s => Equals(s),
            _ => false
        };

        /// <summary>
        /// System.HashCode uses a random seed per process, so these hashes change between runs;
        /// Unity's fixed strings hash the bytes with a fixed collection hash.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = new HashCode();
            for (var i = 0; i < utf8LengthInBytes; i++)
                hash.Add(bytes[i]);
            return hash.ToHashCode();
        }

        public int CompareTo(FixedString64Bytes other)
        {
            var n = Math.Min(utf8LengthInBytes, other.utf8LengthInBytes);
            for (var i = 0; i < n; i++)
                if (bytes[i] != other.bytes[i])
                    return bytes[i].CompareTo(other.bytes[i]);
            return utf8LengthInBytes.CompareTo(other.utf8LengthInBytes);
        }

        public static bool operator ==(in FixedString64Bytes a, in FixedString64Bytes b) => a.Equals(b);

        public static bool operator !=(in FixedString64Bytes a, in FixedString64Bytes b) => !a.Equals(b);
    }
}
