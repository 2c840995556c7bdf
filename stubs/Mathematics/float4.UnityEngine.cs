// Stand-in for Unity.Mathematics.float4 (com.unity.mathematics): implicit conversions to and from UnityEngine.Vector4.
using UnityEngine;

namespace Unity.Mathematics
{
    public partial struct float4
    {
        public static implicit operator float4(Vector4 v) => new float4(v.x, v.y, v.z, v.w);

        public static implicit operator Vector4(float4 v) => new Vector4(v.x, v.y, v.z, v.w);
    }
}
