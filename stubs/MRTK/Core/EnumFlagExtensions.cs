// Stand-in for MRTK2's enum flag extension IsMaskSet (namespace Microsoft.MixedReality.Toolkit): flag tests on enums.
using System;

namespace Microsoft.MixedReality.Toolkit
{
    public static class EnumFlagExtensions
    {
        public static bool IsMaskSet<T>(this T a, T b) where T : struct, Enum
        {
            long left = Convert.ToInt64(a);
            long right = Convert.ToInt64(b);
            return (left & right) != 0;
        }
    }
}
