// Stand-in for Unity.Mathematics.math (com.unity.mathematics): matrix inverse and quaternion functions.
using System;

namespace Unity.Mathematics
{
    public static partial class math
    {
        /// <summary>General 4x4 inverse by cofactors.</summary>
        public static float4x4 inverse(float4x4 m)
        {
            float[] a =
            {
                m.c0.x, m.c1.x, m.c2.x, m.c3.x,
                m.c0.y, m.c1.y, m.c2.y, m.c3.y,
                m.c0.z, m.c1.z, m.c2.z, m.c3.z,
                m.c0.w, m.c1.w, m.c2.w, m.c3.w
            };
            var inv = new float[16];
            inv[0] = a[5] * a[10] * a[15] - a[5] * a[11] * a[14] - a[9] * a[6] * a[15] + a[9] * a[7] * a[14] + a[13] * a[6] * a[11] - a[13] * a[7] * a[10];
            inv[4] = -a[4] * a[10] * a[15] + a[4] * a[11] * a[14] + a[8] * a[6] * a[15] - a[8] * a[7] * a[14] - a[12] * a[6] * a[11] + a[12] * a[7] * a[10];
            inv[8] = a[4] * a[9] * a[15] - a[4] * a[11] * a[13] - a[8] * a[5] * a[15] + a[8] * a[7] * a[13] + a[12] * a[5] * a[11] - a[12] * a[7] * a[9];
            inv[12] = -a[4] * a[9] * a[14] + a[4] * a[10] * a[13] + a[8] * a[5] * a[14] - a[8] * a[6] * a[13] - a[12] * a[5] * a[10] + a[12] * a[6] * a[9];
            inv[1] = -a[1] * a[10] * a[15] + a[1] * a[11] * a[14] + a[9] * a[2] * a[15] - a[9] * a[3] * a[14] - a[13] * a[2] * a[11] + a[13] * a[3] * a[10];
            inv[5] = a[0] * a[10] * a[15] - a[0] * a[11] * a[14] - a[8] * a[2] * a[15] + a[8] * a[3] * a[14] + a[12] * a[2] * a[11] - a[12] * a[3] * a[10];
            inv[9] = -a[0] * a[9] * a[15] + a[0] * a[11] * a[13] + a[8] * a[1] * a[15] - a[8] * a[3] * a[13] - a[12] * a[1] * a[11] + a[12] * a[3] * a[9];
            inv[13] = a[0] * a[9] * a[14] - a[0] * a[10] * a[13] - a[8] * a[1] * a[14] + a[8] * a[2] * a[13] + a[12] * a[1] * a[10] - a[12] * a[2] * a[9];
            inv[2] = a[1] * a[6] * a[15] - a[1] * a[7] * a[14] - a[5] * a[2] * a[15] + a[5] * a[3] * a[14] + a[13] * a[2] * a[7] - a[13] * a[3] * a[6];
            inv[6] = -a[0] * a[6] * a[15] + a[0] * a[7] * a[14] + a[4] * a[2] * a[15] - a[4] * a[3] * a[14] - a[12] * a[2] * a[7] + a[12] * a[3] * a[6];
            inv[10] = a[0] * a[5] * a[15] - a[0] * a[7] * a[13] - a[4] * a[1] * a[15] + a[4] * a[3] * a[13] + a[12] * a[1] * a[7] - a[12] * a[3] * a[5];
            inv[14] = -a[0] * a[5] * a[14] + a[0] * a[6] * a[13] + a[4] * a[1] * a[14] - a[4] * a[2] * a[13] - a[12] * a[1] * a[6] + a[12] * a[2] * a[5];
            inv[3] = -a[1] * a[6] * a[11] + a[1] * a[7] * a[10] + a[5] * a[2] * a[11] - a[5] * a[3] * a[10] - a[9] * a[2] * a[7] + a[9] * a[3] * a[6];
            inv[7] = a[0] * a[6] * a[11] - a[0] * a[7] * a[10] - a[4] * a[2] * a[11] + a[4] * a[3] * a[10] + a[8] * a[2] * a[7] - a[8] * a[3] * a[6];
            inv[11] = -a[0] * a[5] * a[11] + a[0] * a[7] * a[9] + a[4] * a[1] * a[11] - a[4] * a[3] * a[9] - a[8] * a[1] * a[7] + a[8] * a[3] * a[5];
            inv[15] = a[0] * a[5] * a[10] - a[0] * a[6] * a[9] - a[4] * a[1] * a[10] + a[4] * a[2] * a[9] + a[8] * a[1] * a[6] - a[8] * a[2] * a[5];
            float det = a[0] * inv[0] + a[1] * inv[4] + a[2] * inv[8] + a[3] * inv[12];
            float invDet = 1f / det;
            return new float4x4(
                inv[0] * invDet, inv[1] * invDet, inv[2] * invDet, inv[3] * invDet,
                inv[4] * invDet, inv[5] * invDet, inv[6] * invDet, inv[7] * invDet,
                inv[8] * invDet, inv[9] * invDet, inv[10] * invDet, inv[11] * invDet,
                inv[12] * invDet, inv[13] * invDet, inv[14] * invDet, inv[15] * invDet);
        }

        public static quaternion quaternion(float x, float y, float z, float w) => new quaternion(x, y, z, w);

        public static float dot(quaternion a, quaternion b) => dot(a.value, b.value);

        public static float length(quaternion q) => length(q.value);

        public static quaternion normalize(quaternion q) => new quaternion(normalize(q.value));

        public static quaternion normalizesafe(quaternion q)
        {
            float len = dot(q.value, q.value);
            return len > 1.17549435e-38f ? new quaternion(q.value * rsqrt(len)) : Mathematics.quaternion.identity;
        }

        public static quaternion conjugate(quaternion q) => new quaternion(-q.value.x, -q.value.y, -q.value.z, q.value.w);

        public static quaternion inverse(quaternion q)
        {
            float4 x = q.value;
            return new quaternion(rcp(dot(x, x)) * new float4(-x.x, -x.y, -x.z, x.w));
        }

        public static float rcp(float x) => 1f / x;

        public static quaternion mul(quaternion a, quaternion b)
        {
            float4 q = a.value, r = b.value;
            return new quaternion(
                q.w * r.x + q.x * r.w + q.y * r.z - q.z * r.y,
                q.w * r.y + q.y * r.w + q.z * r.x - q.x * r.z,
                q.w * r.z + q.z * r.w + q.x * r.y - q.y * r.x,
                q.w * r.w - q.x * r.x - q.y * r.y - q.z * r.z);
        }

        public static float3 mul(quaternion q, float3 v)
        {
            float3 u = q.value.xyz;
            float3 t = 2f * cross(u, v);
            return v + q.value.w * t + cross(u, t);
        }

        public static float3 rotate(quaternion q, float3 v) => mul(q, v);

        public static quaternion nlerp(quaternion q1, quaternion q2, float t)
        {
            float d = dot(q1, q2);
            float4 b = d < 0f ? -q2.value : q2.value;
            return normalize(new quaternion(lerp(q1.value, b, t)));
        }

        public static quaternion slerp(quaternion q1, quaternion q2, float t)
        {
            float d = dot(q1, q2);
            if (d < 0f)
            {
                d = -d;
                q2 = new quaternion(-q2.value);
            }
            if (d < 0.9995f)
            {
                float angle = acos(d);
                float w1 = sin(angle * (1f - t));
                float w2 = sin(angle * t);
                float s = 1f / sin(angle);
                return new quaternion(q1.value * (w1 * s) + q2.value * (w2 * s));
            }
            return nlerp(q1, q2, t);
        }
    }
}
