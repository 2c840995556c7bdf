// Stand-in for Unity.Mathematics.float4x4 (com.unity.mathematics): implicit conversions to and from UnityEngine.Matrix4x4 (both column-major).
using UnityEngine;

namespace Unity.Mathematics
{
    public partial struct float4x4
    {
        public static implicit operator float4x4(Matrix4x4 m) => new float4x4(m.GetColumn(0), m.GetColumn(1), m.GetColumn(2), m.GetColumn(3));

        public static implicit operator Matrix4x4(float4x4 m) => new Matrix4x4(m.c0, m.c1, m.c2, m.c3);
    }
}
