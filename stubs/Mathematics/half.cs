// Stand-in for Unity.Mathematics.half (com.unity.mathematics): IEEE 754 half-precision float stored in 16 bits.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct half : IEquatable<half>, IFormattable
    {
        public ushort value;

        public static readonly half zero = new half();

        public static half MaxValue => new half { value = 0x7bff };

        public static half MinValue => new half { value = 0xfbff };

        public half(half x)
        {
            value = x.value;
        }

        public half(float v)
        {
            value = BitConverter.HalfToUInt16Bits((Half)v);
        }

        public half(double v)
        {
            value = BitConverter.HalfToUInt16Bits((Half)v);
        }

        public static explicit operator half(float v) => new half(v);

        public static explicit operator half(double v) => new half(v);

        public static implicit operator float(half d) => (float)BitConverter.UInt16BitsToHalf(d.value);

        public static implicit operator double(half d) => (double)BitConverter.UInt16BitsToHalf(d.value);

        /// <summary>
        /// Compares as float, so +0 equals -0 and NaN never equals itself; Unity.Mathematics
        /// compares the raw bits here, as Equals does.
        /// </summary>
        public static bool operator ==(half lhs, half rhs) => (float)lhs == (float)rhs;

        public static bool operator !=(half lhs, half rhs) => !(lhs == rhs);

        public bool Equals(half rhs) => value == rhs.value;

        public override bool Equals(object o) => o is half h && Equals(h);

        public override int GetHashCode() => value;

        public override string ToString() => ((float)this).ToString();

        public string ToString(string format, IFormatProvider formatProvider) => ((float)this).ToString(format, formatProvider);
    }
}
