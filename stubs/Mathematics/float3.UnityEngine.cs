// Stand-in for Unity.Mathematics.float3 (com.unity.mathematics): implicit conversions to and from UnityEngine.Vector3.
using UnityEngine;

namespace Unity.Mathematics
{
    public partial struct float3
    {
        public static implicit operator float3(Vector3 v) => new float3(v.x, v.y, v.z);

        public static implicit operator Vector3(float3 v) => new Vector3(v.x, v.y, v.z);
    }
}
