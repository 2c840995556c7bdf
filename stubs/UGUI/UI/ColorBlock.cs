// Stand-in for Unity's UnityEngine.UI.ColorBlock (uGUI): colours of a selectable in each state.
using System;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock : IEquatable<ColorBlock>
    {
        /// <summary>
        /// These are auto-properties with no serialized backing fields, so Unity serializes none of
        /// them for this struct; the real ColorBlock keeps each value in a serialized field.
        /// </summary>
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color selectedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }

        public static ColorBlock defaultColorBlock { get; } = new ColorBlock
        {
            normalColor = new Color32(255, 255, 255, 255),
            highlightedColor = new Color32(245, 245, 245, 255),
            pressedColor = new Color32(200, 200, 200, 255),
            selectedColor = new Color32(245, 245, 245, 255),
            disabledColor = new Color32(200, 200, 200, 128),
            colorMultiplier = 1f,
            fadeDuration = 0.1f
        };

        public bool Equals(ColorBlock other) => normalColor == other.normalColor && highlightedColor == other.highlightedColor && pressedColor == other.pressedColor
            && selectedColor == other.selectedColor && disabledColor == other.disabledColor && colorMultiplier == other.colorMultiplier && fadeDuration == other.fadeDuration;
        public override bool Equals(object obj) => obj is ColorBlock other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(normalColor, highlightedColor, pressedColor, selectedColor, disabledColor, colorMultiplier, fadeDuration);
        public static bool operator ==(ColorBlock point1, ColorBlock point2) => point1.Equals(point2);
        public static bool operator !=(ColorBlock point1, ColorBlock point2) => !point1.Equals(point2);
    }
}
