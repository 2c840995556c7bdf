// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.QuaternionExtensions (MRTK core): a quaternion is a valid rotation when no
// component is NaN or infinite and not all are zero.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit
{
    public static class QuaternionExtensions
    {
        public static bool IsValidRotation(this Quaternion rotation)
        {
            bool isFinite = !float.IsNaN(rotation.x) && !float.IsNaN(rotation.y) && !float.IsNaN(rotation.z) && !float.IsNaN(rotation.w)
                            && !float.IsInfinity(rotation.x) && !float.IsInfinity(rotation.y) && !float.IsInfinity(rotation.z) && !float.IsInfinity(rotation.w);
            return isFinite && !(rotation.x == 0 && rotation.y == 0 && rotation.z == 0 && rotation.w == 0);
        }
    }
}
