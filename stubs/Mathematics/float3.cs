// Stand-in for Unity.Mathematics.float3 (com.unity.mathematics): 3-component float vector with real component-wise math.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public partial struct float3 : IEquatable<float3>, IFormattable
    {
        public float x;
        public float y;
        public float z;

        public static readonly float3 zero;

        public float3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float3(float v)
        {
            x = v;
            y = v;
            z = v;
        }

        public float3(float2 xy, float z)
        {
            x = xy.x;
            y = xy.y;
            this.z = z;
        }

        public float2 xy { get => new float2(x, y); set { x = value.x; y = value.y; } }
        public float2 xz { get => new float2(x, z); set { x = value.x; z = value.y; } }

        public static explicit operator float3(double3 v) => new float3((float)v.x, (float)v.y, (float)v.z);

        /// <summary>
        /// Any index outside 0 to 2 always throws ArgumentOutOfRangeException. Unity throws
        /// ArgumentException only when collection checks are enabled and otherwise reads unchecked
        /// memory.
        /// </summary>
        public float this[int index]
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

        public static implicit operator float3(float v) => new float3(v);

        public static float3 operator +(float3 a, float3 b) => new float3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static float3 operator +(float3 a, float b) => new float3(a.x + b, a.y + b, a.z + b);
        public static float3 operator +(float a, float3 b) => new float3(a + b.x, a + b.y, a + b.z);
        public static float3 operator -(float3 a, float3 b) => new float3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static float3 operator -(float3 a, float b) => new float3(a.x - b, a.y - b, a.z - b);
        public static float3 operator -(float a, float3 b) => new float3(a - b.x, a - b.y, a - b.z);
        public static float3 operator *(float3 a, float3 b) => new float3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static float3 operator *(float3 a, float b) => new float3(a.x * b, a.y * b, a.z * b);
        public static float3 operator *(float a, float3 b) => new float3(a * b.x, a * b.y, a * b.z);
        public static float3 operator /(float3 a, float3 b) => new float3(a.x / b.x, a.y / b.y, a.z / b.z);
        public static float3 operator /(float3 a, float b) => new float3(a.x / b, a.y / b, a.z / b);
        public static float3 operator /(float a, float3 b) => new float3(a / b.x, a / b.y, a / b.z);
        public static float3 operator %(float3 a, float3 b) => new float3(a.x % b.x, a.y % b.y, a.z % b.z);
        public static float3 operator %(float3 a, float b) => new float3(a.x % b, a.y % b, a.z % b);
        public static float3 operator %(float a, float3 b) => new float3(a % b.x, a % b.y, a % b.z);
        public static float3 operator -(float3 a) => new float3(-a.x, -a.y, -a.z);
        public static float3 operator +(float3 a) => a;

        public static bool3 operator <(float3 a, float3 b) => new bool3(a.x < b.x, a.y < b.y, a.z < b.z);
        public static bool3 operator <(float3 a, float b) => new bool3(a.x < b, a.y < b, a.z < b);
        public static bool3 operator >(float3 a, float3 b) => new bool3(a.x > b.x, a.y > b.y, a.z > b.z);
        public static bool3 operator >(float3 a, float b) => new bool3(a.x > b, a.y > b, a.z > b);
        public static bool3 operator <=(float3 a, float3 b) => new bool3(a.x <= b.x, a.y <= b.y, a.z <= b.z);
        public static bool3 operator <=(float3 a, float b) => new bool3(a.x <= b, a.y <= b, a.z <= b);
        public static bool3 operator >=(float3 a, float3 b) => new bool3(a.x >= b.x, a.y >= b.y, a.z >= b.z);
        public static bool3 operator >=(float3 a, float b) => new bool3(a.x >= b, a.y >= b, a.z >= b);
        public static bool3 operator ==(float3 a, float3 b) => new bool3(a.x == b.x, a.y == b.y, a.z == b.z);
        public static bool3 operator ==(float3 a, float b) => new bool3(a.x == b, a.y == b, a.z == b);
        public static bool3 operator !=(float3 a, float3 b) => new bool3(a.x != b.x, a.y != b.y, a.z != b.z);
        public static bool3 operator !=(float3 a, float b) => new bool3(a.x != b, a.y != b, a.z != b);

        /// <summary>
        /// Compares with float.Equals, so a NaN component counts as equal to NaN. Unity compares
        /// with ==, where NaN never equals anything.
        /// </summary>
        public bool Equals(float3 other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);
        public override bool Equals(object o) => o is float3 other && Equals(other);
        /// <summary>
        /// Uses HashCode.Combine, so hashes differ from Unity's math.hash.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        /// <summary>
        /// Prints no f suffix, whereas Unity writes float3(1f, 2f, 3f).
        /// </summary>
        public override string ToString() => $"float3({x}, {y}, {z})";
        /// <summary>
        /// Also prints no f suffix after each formatted component, unlike Unity.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider) => $"float3({x.ToString(format, formatProvider)}, {y.ToString(format, formatProvider)}, {z.ToString(format, formatProvider)})";
    }
}
