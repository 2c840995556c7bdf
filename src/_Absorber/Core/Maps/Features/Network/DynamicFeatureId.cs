/*
 * Identifies a dynamic map feature by a single 64-bit value, which is serialized as-is and used
 * for equality, ordering and hashing. New identifiers come from the parameterless constructor,
 * which draws a random long. The long constructor rebuilds an existing identifier from a known
 * value. InvalidId wraps the value -1.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

using Unity.Netcode;
using _Absorber.Core.Utility;

namespace _Absorber.Core.Maps.Features.Network
{
    [Serializable]
    [StructLayout(LayoutKind.Explicit, Size = sizeof(long))]
    public struct DynamicFeatureId : INetworkSerializable, INetworkSizeable, IComparable<DynamicFeatureId>, IEquatable<DynamicFeatureId>
    {
        /// <summary>
        /// Comparison is by value, so any id whose Guid is -1 equals InvalidId.
        /// </summary>
        public static readonly DynamicFeatureId InvalidId = new(-1);

        [FieldOffset(0)]
        private long _guid;

        /// <summary>
        /// For serialization only, do not use!
        /// </summary>
        public DynamicFeatureId(long guid)
        {
            _guid = guid;
        }
        
        /// <summary>
        /// Runs only for an explicit new DynamicFeatureId(). default(DynamicFeatureId) and new
        /// array elements skip it and hold 0.
        /// </summary>
        public DynamicFeatureId() 
        {
            _guid = RandomUtil.GetNextLong();
        }

        public long Guid => _guid;

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref _guid);
        }

        public override int GetHashCode()
        {
            return _guid.GetHashCode();
        }

        public readonly int SizeOf()
        {
            return sizeof(long);
        }

        /// <summary>
        /// Orders by the signed long, so for example an id of -5 sorts before one of 3.
        /// </summary>
        public int CompareTo(DynamicFeatureId other) => _guid.CompareTo(other._guid);

        /// <summary>
        /// String representation description for debugging purposes
        /// </summary>
        /// <returns></returns>
        public override  string ToString()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append(nameof(DynamicFeatureId));
            stringBuilder.Append(" { ");
            if (PrintMembers(stringBuilder))
                stringBuilder.Append(' ');
            stringBuilder.Append('}');
            return (stringBuilder).ToString();
        }
		
        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append(nameof(Guid) + " = ");
            builder.Append(Guid);

            return true;
        }

        public static bool operator !=(DynamicFeatureId left, DynamicFeatureId right)
        {
            return !(left == right);
        }

        public static bool operator ==(DynamicFeatureId left, DynamicFeatureId right)
        {
            return left.Equals(right);
        }

        public override readonly bool Equals(object obj)
        {
            return obj is DynamicFeatureId other && Equals(other);
        }

        public readonly bool Equals(DynamicFeatureId other)
        {
            unchecked
            {
                return _guid.Equals(other._guid);
            }
        }
    }
}
