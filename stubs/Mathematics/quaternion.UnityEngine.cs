// Stand-in for Unity.Mathematics.quaternion (com.unity.mathematics): implicit conversions to and from UnityEngine.Quaternion.
using UnityEngine;

namespace Unity.Mathematics
{
    public partial struct quaternion
    {
        public static implicit operator quaternion(Quaternion v) => new quaternion(v.x, v.y, v.z, v.w);

        public static implicit operator Quaternion(quaternion v) => new Quaternion(v.value.x, v.value.y, v.value.z, v.value.w);
    }
}
