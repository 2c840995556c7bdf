// Stand-in for Unity's UnityEngine.GUIStyle (IMGUI module): style values as data; CalcSize estimates text size from the font size.
using System;

namespace UnityEngine
{
    [Serializable]
    public sealed class GUIStyle
    {
        public GUIStyle() { }

        /// <summary>
        /// Copies only name, font, fontSize, fontStyle, wordWrap, richText, alignment and the
        /// normal state; everything else keeps its default, whereas Unity's copy constructor copies
        /// all properties.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            wordWrap = other.wordWrap;
            richText = other.richText;
            alignment = other.alignment;
            font = other.font;
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
        }

        public static GUIStyle none => new GUIStyle();

        public string name { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; } = true;
        public bool clipping { get; set; }
        public TextAnchor alignment { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public bool stretchWidth { get; set; } = true;
        public bool stretchHeight { get; set; }
        public Vector2 contentOffset { get; set; }
        public ImagePosition imagePosition { get; set; }
        public RectOffset padding { get; set; } = new RectOffset();
        public RectOffset margin { get; set; } = new RectOffset();
        public RectOffset border { get; set; } = new RectOffset();
        public RectOffset overflow { get; set; } = new RectOffset();
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public GUIStyleState focused { get; set; } = new GUIStyleState();
        public GUIStyleState onNormal { get; set; } = new GUIStyleState();
        public GUIStyleState onHover { get; set; } = new GUIStyleState();
        public GUIStyleState onActive { get; set; } = new GUIStyleState();
        public GUIStyleState onFocused { get; set; } = new GUIStyleState();
        public float lineHeight => (fontSize > 0 ? fontSize : 13) * 1.2f;

        public Vector2 CalcSize(GUIContent content)
        {
            string text = content?.text ?? "";
            float size = fontSize > 0 ? fontSize : 13;
            float width = 0, lineWidth = 0;
            int lines = 1;
            foreach (char c in text)
            {
                if (c == '\n') { lines++; width = Math.Max(width, lineWidth); lineWidth = 0; continue; }
                lineWidth += size * 0.55f;
            }
            width = Math.Max(width, lineWidth);
            return new Vector2(width + padding.horizontal, lines * lineHeight + padding.vertical);
        }

        public float CalcHeight(GUIContent content, float width)
        {
            Vector2 s = CalcSize(content);
            if (!wordWrap || width <= 0 || s.x <= width) return s.y;
            return (float)Math.Ceiling(s.x / width) * lineHeight + padding.vertical;
        }

        public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth)
        {
            maxWidth = CalcSize(content).x;
            minWidth = wordWrap ? Math.Min(maxWidth, (fontSize > 0 ? fontSize : 13) * 4) : maxWidth;
        }

        /// <summary>
        /// Unity looks the name up in the current skin instead; here a new style holds just the
        /// name.
        /// </summary>
        public static implicit operator GUIStyle(string str) => new GUIStyle { name = str };
    }

    [Serializable]
    public sealed class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;
        public Texture2D[] scaledBackgrounds { get; set; } = new Texture2D[0];
    }

    [Serializable]
    public class RectOffset
    {
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }

        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public int horizontal => left + right;
        public int vertical => top + bottom;

        public Rect Add(Rect rect) => new Rect(rect.x - left, rect.y - top, rect.width + horizontal, rect.height + vertical);
        public Rect Remove(Rect rect) => new Rect(rect.x + left, rect.y + top, rect.width - horizontal, rect.height - vertical);
        public override string ToString() => $"RectOffset (l:{left} r:{right} t:{top} b:{bottom})";
    }

    public enum TextAnchor { UpperLeft = 0, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public enum ImagePosition { ImageLeft = 0, ImageAbove = 1, ImageOnly = 2, TextOnly = 3 }

    public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }
}
