// Stand-in for Unity.Mathematics.float2 (com.unity.mathematics): implicit conversions to and from UnityEngine.Vector2.
using UnityEngine;

namespace Unity.Mathematics
{
    public partial struct float2
    {
        public static implicit operator float2(Vector2 v) => new float2(v.x, v.y);

        public static implicit operator Vector2(float2 v) => new Vector2(v.x, v.y);
    }
}
