// Stand-in for Unity.Mathematics.float4x4 (com.unity.mathematics): column-major 4x4 float matrix.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public partial struct float4x4 : IEquatable<float4x4>, IFormattable
    {
        public float4 c0;
        public float4 c1;
        public float4 c2;
        public float4 c3;

        public static readonly float4x4 identity = new float4x4(
            new float4(1f, 0f, 0f, 0f), new float4(0f, 1f, 0f, 0f), new float4(0f, 0f, 1f, 0f), new float4(0f, 0f, 0f, 1f));

        public static readonly float4x4 zero;

        public float4x4(float4 c0, float4 c1, float4 c2, float4 c3)
        {
            this.c0 = c0;
            this.c1 = c1;
            this.c2 = c2;
            this.c3 = c3;
        }

        /// <summary>Arguments in row-major order, as in Unity.Mathematics.</summary>
        public float4x4(float m00, float m01, float m02, float m03,
                        float m10, float m11, float m12, float m13,
                        float m20, float m21, float m22, float m23,
                        float m30, float m31, float m32, float m33)
        {
            c0 = new float4(m00, m10, m20, m30);
            c1 = new float4(m01, m11, m21, m31);
            c2 = new float4(m02, m12, m22, m32);
            c3 = new float4(m03, m13, m23, m33);
        }

        public float4x4(quaternion rotation, float3 translation)
        {
            this = TRS(translation, rotation, new float3(1f));
        }

        public float4 this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return c0;
                    case 1: return c1;
                    case 2: return c2;
                    case 3: return c3;
                    default: throw new ArgumentOutOfRangeException(nameof(index));
                }
            }
            set
            {
                switch (index)
                {
                    case 0: c0 = value; break;
                    case 1: c1 = value; break;
                    case 2: c2 = value; break;
                    case 3: c3 = value; break;
                    default: throw new ArgumentOutOfRangeException(nameof(index));
                }
            }
        }

        public static float4x4 TRS(float3 translation, quaternion rotation, float3 scale)
        {
            float4 q = rotation.value;
            float x2 = q.x + q.x, y2 = q.y + q.y, z2 = q.z + q.z;
            float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
            float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
            float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
            return new float4x4(
                new float4(1f - (yy + zz), xy + wz, xz - wy, 0f) * scale.x,
                new float4(xy - wz, 1f - (xx + zz), yz + wx, 0f) * scale.y,
                new float4(xz + wy, yz - wx, 1f - (xx + yy), 0f) * scale.z,
                new float4(translation, 1f));
        }

        public static float4x4 Translate(float3 vector) =>
            new float4x4(new float4(1f, 0f, 0f, 0f), new float4(0f, 1f, 0f, 0f), new float4(0f, 0f, 1f, 0f), new float4(vector, 1f));

        public static float4x4 Scale(float3 s) =>
            new float4x4(new float4(s.x, 0f, 0f, 0f), new float4(0f, s.y, 0f, 0f), new float4(0f, 0f, s.z, 0f), new float4(0f, 0f, 0f, 1f));

        public static float4x4 operator *(float4x4 a, float4x4 b) => new float4x4(a.c0 * b.c0, a.c1 * b.c1, a.c2 * b.c2, a.c3 * b.c3);

        public static float4x4 operator +(float4x4 a, float4x4 b) => new float4x4(a.c0 + b.c0, a.c1 + b.c1, a.c2 + b.c2, a.c3 + b.c3);

        public static float4x4 operator -(float4x4 a, float4x4 b) => new float4x4(a.c0 - b.c0, a.c1 - b.c1, a.c2 - b.c2, a.c3 - b.c3);

        public static float4x4 operator *(float4x4 a, float b) => new float4x4(a.c0 * b, a.c1 * b, a.c2 * b, a.c3 * b);

        /// <summary>
        /// Each column is compared with float4.Equals, so a NaN element equals NaN here. In Unity,
        /// a NaN element makes the two matrices unequal.
        /// </summary>
        public bool Equals(float4x4 rhs) => c0.Equals(rhs.c0) && c1.Equals(rhs.c1) && c2.Equals(rhs.c2) && c3.Equals(rhs.c3);

        public override bool Equals(object o) => o is float4x4 m && Equals(m);

        /// <summary>
        /// The hash varies between processes, unlike Unity's deterministic math.hash of the matrix
        /// bits.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(c0, c1, c2, c3);

        /// <summary>
        /// The output nests each column as a float4 string. Unity lists all sixteen elements row by
        /// row, each with an f suffix.
        /// </summary>
        public override string ToString() => $"float4x4({c0}, {c1}, {c2}, {c3})";

        public string ToString(string format, IFormatProvider formatProvider) =>
            $"float4x4({c0.ToString(format, formatProvider)}, {c1.ToString(format, formatProvider)}, {c2.ToString(format, formatProvider)}, {c3.ToString(format, formatProvider)})";
    }
}
