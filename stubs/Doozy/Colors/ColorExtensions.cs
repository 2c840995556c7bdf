// Stand-in for Doozy's Doozy.Runtime.Colors color extensions: MixedWithColor lays a (semi-transparent) color over this one.
using UnityEngine;

namespace Doozy.Runtime.Colors
{
    public static class ColorExtensions
    {
        /// <summary>The other color laid over this one by its alpha (alpha 0 keeps this color, 1 gives the other); this color's alpha is kept.</summary>
        public static Color MixedWithColor(this Color color, Color mixColor)
        {
            var t = Mathf.Clamp01(mixColor.a);
            return new Color(
                color.r + (mixColor.r - color.r) * t,
                color.g + (mixColor.g - color.g) * t,
                color.b + (mixColor.b - color.b) * t,
                color.a);
        }
    }
}
