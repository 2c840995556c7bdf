/*
 * Extension that parses an HTML color string with ColorUtility. A white result logs an error
 * unless the input is exactly "#ffffff", and the parsed color is returned either way.
 */
using UnityEngine;

namespace CalriNia.VeldeLin.Utilities
{
    public static class ColorHelper
    {
    public static Color FromHex(this string hexColorCode)
    {
        ColorUtility.TryParseHtmlString(hexColorCode, out var hexColor);
        if (hexColor == Color.white && hexColorCode != "#ffffff")
        {
            Debug.LogError($"[ColorHelper] Could not Parse HTML string \"{hexColorCode}\" to a valid Color! Returning Color.white instead..");
        }

        return hexColor;
    }
    }
}
