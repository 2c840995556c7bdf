// Stand-in for Unity's UnityEngine.ColorUtility (core module): HTML colour strings (#RGB, #RRGGBB, #RGBA, #RRGGBBAA and named colours) to and from Color.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class ColorUtility
    {
        static readonly Dictionary<string, Color32> s_Named = new Dictionary<string, Color32>(StringComparer.OrdinalIgnoreCase)
        {
            { "red", new Color32(255, 0, 0, 255) }, { "cyan", new Color32(0, 255, 255, 255) }, { "blue", new Color32(0, 0, 255, 255) },
            { "darkblue", new Color32(0, 0, 160, 255) }, { "lightblue", new Color32(173, 216, 230, 255) }, { "purple", new Color32(128, 0, 128, 255) },
            { "yellow", new Color32(255, 255, 0, 255) }, { "lime", new Color32(0, 255, 0, 255) }, { "fuchsia", new Color32(255, 0, 255, 255) },
            { "white", new Color32(255, 255, 255, 255) }, { "silver", new Color32(192, 192, 192, 255) }, { "grey", new Color32(128, 128, 128, 255) },
            { "black", new Color32(0, 0, 0, 255) }, { "orange", new Color32(255, 165, 0, 255) }, { "brown", new Color32(165, 42, 42, 255) },
            { "maroon", new Color32(128, 0, 0, 255) }, { "green", new Color32(0, 128, 0, 255) }, { "olive", new Color32(128, 128, 0, 255) },
            { "navy", new Color32(0, 0, 128, 255) }, { "teal", new Color32(0, 128, 128, 255) }, { "aqua", new Color32(0, 255, 255, 255) },
            { "magenta", new Color32(255, 0, 255, 255) }
        };

        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(1, 1, 1, 1);
            if (string.IsNullOrEmpty(htmlString)) return false;
            if (htmlString[0] != '#')
            {
                if (s_Named.TryGetValue(htmlString, out var named)) { color = named; return true; }
                return false;
            }
            string hex = htmlString.Substring(1);
            foreach (char c in hex) if (!Uri.IsHexDigit(c)) return false;
            byte H(string s) => byte.Parse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            switch (hex.Length)
            {
                case 3:
                case 4:
                {
                    byte r = H(new string(hex[0], 2)), g = H(new string(hex[1], 2)), b = H(new string(hex[2], 2));
                    byte a = hex.Length == 4 ? H(new string(hex[3], 2)) : (byte)255;
                    color = new Color32(r, g, b, a);
                    return true;
                }
                case 6:
                case 8:
                {
                    byte r = H(hex.Substring(0, 2)), g = H(hex.Substring(2, 2)), b = H(hex.Substring(4, 2));
                    byte a = hex.Length == 8 ? H(hex.Substring(6, 2)) : (byte)255;
                    color = new Color32(r, g, b, a);
                    return true;
                }
                default:
                    return false;
            }
        }

        public static string ToHtmlStringRGB(Color color)
        {
            Color32 c = color;
            return $"{c.r:X2}{c.g:X2}{c.b:X2}";
        }

        public static string ToHtmlStringRGBA(Color color)
        {
            Color32 c = color;
            return $"{c.r:X2}{c.g:X2}{c.b:X2}{c.a:X2}";
        }
    }
}
