// Stand-in for Unity.Mathematics.quaternion (com.unity.mathematics): unit quaternion (x, y, z, w) with real rotation math.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public partial struct quaternion : IEquatable<quaternion>, IFormattable
    {
        public float4 value;

        public static readonly quaternion identity = new quaternion(0f, 0f, 0f, 1f);

        public quaternion(float x, float y, float z, float w)
        {
            value = new float4(x, y, z, w);
        }

        public quaternion(float4 value)
        {
            this.value = value;
        }

        public quaternion(float4x4 m)
        {
            this = FromRotationMatrix(m.c0.xyz, m.c1.xyz, m.c2.xyz);
        }

        public static implicit operator quaternion(float4 v) => new quaternion(v);

        /// <summary>Rotation about x, then y, then z (Unity's default ZXY order is used by Euler).</summary>
        public static quaternion EulerZXY(float3 xyz)
        {
            float3 s = new float3(math.sin(0.5f * xyz.x), math.sin(0.5f * xyz.y), math.sin(0.5f * xyz.z));
            float3 c = new float3(math.cos(0.5f * xyz.x), math.cos(0.5f * xyz.y), math.cos(0.5f * xyz.z));
            return new quaternion(
                s.x * c.y * c.z + s.y * s.z * c.x,
                s.y * c.x * c.z - s.x * s.z * c.y,
                s.z * c.x * c.y - s.x * s.y * c.z,
                c.x * c.y * c.z + s.y * s.z * s.x);
        }

        /// <summary>
        /// Unity's Euler takes an optional RotationOrder that defaults to ZXY. This stub has no
        /// such argument, so both Euler overloads always go through EulerZXY.
        /// </summary>
        public static quaternion Euler(float3 xyz) => EulerZXY(xyz);

        public static quaternion Euler(float x, float y, float z) => EulerZXY(new float3(x, y, z));

        public static quaternion AxisAngle(float3 axis, float angle)
        {
            float s = math.sin(0.5f * angle);
            float c = math.cos(0.5f * angle);
            return new quaternion(new float4(axis * s, c));
        }

        public static quaternion RotateX(float angle) => AxisAngle(new float3(1f, 0f, 0f), angle);

        public static quaternion RotateY(float angle) => AxisAngle(new float3(0f, 1f, 0f), angle);

        public static quaternion RotateZ(float angle) => AxisAngle(new float3(0f, 0f, 1f), angle);

        public static quaternion LookRotation(float3 forward, float3 up)
        {
            float3 t = math.normalize(math.cross(up, forward));
            return FromRotationMatrix(t, math.cross(forward, t), forward);
        }

        /// <summary>
        /// Unity's LookRotationSafe normalizes forward and up, and returns identity when either of
        /// them or their cross product is tiny, huge or not finite. This stub normalizes only
        /// forward and tests only the cross product with the raw up. For example, a perpendicular
        /// up of length 1e-7 gives a squared length of 1e-14, which is under 1e-12, so the result
        /// is identity where Unity would accept it.
        /// </summary>
        public static quaternion LookRotationSafe(float3 forward, float3 up)
        {
            float3 f = math.normalize(forward);
            float3 r = math.cross(up, f);
            if (math.lengthsq(r) < 1e-12f)
                return identity;
            r = math.normalize(r);
            return FromRotationMatrix(r, math.cross(f, r), f);
        }

        /// <summary>Quaternion of the orthonormal basis with columns c0, c1, c2.</summary>
        internal static quaternion FromRotationMatrix(float3 c0, float3 c1, float3 c2)
        {
            float m00 = c0.x, m10 = c0.y, m20 = c0.z;
            float m01 = c1.x, m11 = c1.y, m21 = c1.z;
            float m02 = c2.x, m12 = c2.y, m22 = c2.z;
            float trace = m00 + m11 + m22;
            float x, y, z, w;
            if (trace > 0f)
            {
                float s = MathF.Sqrt(trace + 1f) * 2f;
                w = 0.25f * s;
                x = (m21 - m12) / s;
                y = (m02 - m20) / s;
                z = (m10 - m01) / s;
            }
            else if (m00 > m11 && m00 > m22)
            {
                float s = MathF.Sqrt(1f + m00 - m11 - m22) * 2f;
                w = (m21 - m12) / s;
                x = 0.25f * s;
                y = (m01 + m10) / s;
                z = (m02 + m20) / s;
            }
            else if (m11 > m22)
            {
                float s = MathF.Sqrt(1f + m11 - m00 - m22) * 2f;
                w = (m02 - m20) / s;
                x = (m01 + m10) / s;
                y = 0.25f * s;
                z = (m12 + m21) / s;
            }
            else
            {
                float s = MathF.Sqrt(1f + m22 - m00 - m11) * 2f;
                w = (m10 - m01) / s;
                x = (m02 + m20) / s;
                y = (m12 + m21) / s;
                z = 0.25f * s;
            }
            return math.normalize(new quaternion(x, y, z, w));
        }

        public bool Equals(quaternion x) => value.Equals(x.value);

        public override bool Equals(object o) => o is quaternion q && Equals(q);

        public override int GetHashCode() => value.GetHashCode();

        public override string ToString() => $"quaternion({value.x}f, {value.y}f, {value.z}f, {value.w}f)";

        public string ToString(string format, IFormatProvider formatProvider) =>
            $"quaternion({value.x.ToString(format, formatProvider)}f, {value.y.ToString(format, formatProvider)}f, {value.z.ToString(format, formatProvider)}f, {value.w.ToString(format, formatProvider)}f)";
    }
}
