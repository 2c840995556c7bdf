// Stand-in for Unity.Mathematics.double3 (com.unity.mathematics): 3-component double vector with real component-wise math.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public partial struct double3 : IEquatable<double3>, IFormattable
    {
        public double x;
        public double y;
        public double z;

        public static readonly double3 zero;

        public double3(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public double3(double v)
        {
            x = v;
            y = v;
            z = v;
        }

        public double3(float3 v)
        {
            x = v.x;
            y = v.y;
            z = v.z;
        }

        public static implicit operator double3(float3 v) => new double3(v);

        /// <summary>
        /// Any index outside 0 to 2 always throws ArgumentOutOfRangeException. Unity throws
        /// ArgumentException only when collection checks are enabled and otherwise reads unchecked
        /// memory. ArgumentOutOfRangeException derives from ArgumentException, so handlers for
        /// ArgumentException still catch it.
        /// </summary>
        public double this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return x;
                    case 1: return y;
                    case 2: return z;
                    default: throw new ArgumentOutOfRangeException(nameof(index));
                }
            }
            set
            {
                switch (index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    case 2: z = value; break;
                    default: throw new ArgumentOutOfRangeException(nameof(index));
                }
            }
        }

        public static implicit operator double3(double v) => new double3(v);

        public static double3 operator +(double3 a, double3 b) => new double3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static double3 operator +(double3 a, double b) => new double3(a.x + b, a.y + b, a.z + b);
        public static double3 operator +(double a, double3 b) => new double3(a + b.x, a + b.y, a + b.z);
        public static double3 operator -(double3 a, double3 b) => new double3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static double3 operator -(double3 a, double b) => new double3(a.x - b, a.y - b, a.z - b);
        public static double3 operator -(double a, double3 b) => new double3(a - b.x, a - b.y, a - b.z);
        public static double3 operator *(double3 a, double3 b) => new double3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static double3 operator *(double3 a, double b) => new double3(a.x * b, a.y * b, a.z * b);
        public static double3 operator *(double a, double3 b) => new double3(a * b.x, a * b.y, a * b.z);
        public static double3 operator /(double3 a, double3 b) => new double3(a.x / b.x, a.y / b.y, a.z / b.z);
        public static double3 operator /(double3 a, double b) => new double3(a.x / b, a.y / b, a.z / b);
        public static double3 operator /(double a, double3 b) => new double3(a / b.x, a / b.y, a / b.z);
        public static double3 operator %(double3 a, double3 b) => new double3(a.x % b.x, a.y % b.y, a.z % b.z);
        public static double3 operator %(double3 a, double b) => new double3(a.x % b, a.y % b, a.z % b);
        public static double3 operator %(double a, double3 b) => new double3(a % b.x, a % b.y, a % b.z);
        public static double3 operator -(double3 a) => new double3(-a.x, -a.y, -a.z);
        public static double3 operator +(double3 a) => a;

        public static bool3 operator <(double3 a, double3 b) => new bool3(a.x < b.x, a.y < b.y, a.z < b.z);
        public static bool3 operator <(double3 a, double b) => new bool3(a.x < b, a.y < b, a.z < b);
        public static bool3 operator >(double3 a, double3 b) => new bool3(a.x > b.x, a.y > b.y, a.z > b.z);
        public static bool3 operator >(double3 a, double b) => new bool3(a.x > b, a.y > b, a.z > b);
        public static bool3 operator <=(double3 a, double3 b) => new bool3(a.x <= b.x, a.y <= b.y, a.z <= b.z);
        public static bool3 operator <=(double3 a, double b) => new bool3(a.x <= b, a.y <= b, a.z <= b);
        public static bool3 operator >=(double3 a, double3 b) => new bool3(a.x >= b.x, a.y >= b.y, a.z >= b.z);
        public static bool3 operator >=(double3 a, double b) => new bool3(a.x >= b, a.y >= b, a.z >= b);
        public static bool3 operator ==(double3 a, double3 b) => new bool3(a.x == b.x, a.y == b.y, a.z == b.z);
        public static bool3 operator ==(double3 a, double b) => new bool3(a.x == b, a.y == b, a.z == b);
        public static bool3 operator !=(double3 a, double3 b) => new bool3(a.x != b.x, a.y != b.y, a.z != b.z);
        public static bool3 operator !=(double3 a, double b) => new bool3(a.x != b, a.y != b, a.z != b);

        /// <summary>
        /// Compares with double.Equals, so a NaN component counts as equal to NaN. Unity compares
        /// with ==, where NaN never equals anything.
        /// </summary>
        public bool Equals(double3 other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);
        public override bool Equals(object o) => o is double3 other && Equals(other);
        /// <summary>
        /// Uses HashCode.Combine, so hashes differ from Unity's math.hash.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"double3({x}, {y}, {z})";
        public string ToString(string format, IFormatProvider formatProvider) => $"double3({x.ToString(format, formatProvider)}, {y.ToString(format, formatProvider)}, {z.ToString(format, formatProvider)})";
    }
}
