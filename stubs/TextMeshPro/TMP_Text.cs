// Stand-in for Unity's TMPro.TMP_Text (TextMeshPro): base of TextMeshPro text: the text, size, colour and style, with measured sizes estimated (no text engine).
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Keeps the text, size and style as plain properties. Unlike TextMeshPro, it has no text
    /// engine, so every measured size is an estimate. Rich-text tags are counted as characters, and
    /// auto-sizing, word wrapping and margins never change a measurement.
    /// </summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected float m_fontSize = 36f;

        private Bounds m_Bounds;

        public virtual string text
        {
            get => m_text;
            set
            {
                value ??= string.Empty;
                if (m_text == value)
                    return;
                m_text = value;
                havePropertiesChanged = true;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public bool havePropertiesChanged { get; set; }

        public TMP_FontAsset font { get; set; }

        public virtual Material fontSharedMaterial { get; set; }

        public float fontSize
        {
            get => m_fontSize;
            set
            {
                if (m_fontSize == value)
                    return;
                m_fontSize = value;
                havePropertiesChanged = true;
                SetVerticesDirty();
            }
        }

        public float fontSizeMin { get; set; } = 18f;

        public float fontSizeMax { get; set; } = 72f;

        public bool enableAutoSizing { get; set; }

        public FontStyles fontStyle { get; set; }

        public TextOverflowModes overflowMode { get; set; }

        public bool isRightToLeftText { get; set; }

        public bool richText { get; set; } = true;

        public bool enableWordWrapping { get; set; } = true;

        public float characterSpacing { get; set; }

        public float lineSpacing { get; set; }

        public Vector4 margin { get; set; }

        public int maxVisibleCharacters { get; set; } = 99999;

        public float alpha
        {
            get => color.a;
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }

        public Color faceColor { get; set; } = Color.white;

        public override Color color
        {
            get => base.color;
            set => base.color = value;
        }

        /// <summary>The text as shown: case styles applied, rich-text tags left as they are.</summary>
        public string GetParsedText()
        {
            string t = m_text ?? string.Empty;
            if ((fontStyle & FontStyles.UpperCase) != 0) return t.ToUpper(CultureInfo.CurrentCulture);
            if ((fontStyle & FontStyles.LowerCase) != 0) return t.ToLower(CultureInfo.CurrentCulture);
            return t;
        }

        // No text engine: each character advances half the font size, each line is 1.2 font sizes high.
        private Vector2 Measure(string s)
        {
            if (string.IsNullOrEmpty(s))
                return Vector2.zero;
            string[] lines = s.Split('\n');
            int longest = 0;
            foreach (string l in lines)
                longest = Math.Max(longest, l.Length);
            return new Vector2(longest * m_fontSize * 0.5f + characterSpacing * longest, lines.Length * m_fontSize * 1.2f);
        }

        public float preferredWidth => Measure(GetParsedText()).x;

        public float preferredHeight => Measure(GetParsedText()).y;

        /// <summary>
        /// Always the same as preferredWidth. TextMeshPro reports the size of the drawn text after
        /// layout, truncation and overflow.
        /// </summary>
        public float renderedWidth => preferredWidth;

        public float renderedHeight => preferredHeight;

        public Vector2 GetPreferredValues() => Measure(GetParsedText());

        public Vector2 GetPreferredValues(string text) => Measure(text);

        /// <summary>
        /// The width and height are ignored here, whereas TextMeshPro wraps the text to the given
        /// width before measuring.
        /// </summary>
        public Vector2 GetPreferredValues(float width, float height) => Measure(GetParsedText());

        public Vector2 GetPreferredValues(string text, float width, float height) => Measure(text);

        public Bounds bounds => m_Bounds;

        public Bounds textBounds => m_Bounds;

        /// <summary>Recomputes the text bounds (centred on the object, estimated size).</summary>
        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            // No mesh is built, only an estimated box centred on the object whatever the
            // alignment, while TextMeshPro regenerates the mesh and text info.
            Vector2 size = Measure(GetParsedText());
            m_Bounds = new Bounds(Vector3.zero, new Vector3(size.x, size.y, 0f));
            havePropertiesChanged = false;
        }

        public void SetText(string sourceText) => text = sourceText;

        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;

        public void SetText(string sourceText, float arg0) => text = FormatArgs(sourceText, arg0);

        public void SetText(string sourceText, float arg0, float arg1) => text = FormatArgs(sourceText, arg0, arg1);

        public void SetText(string sourceText, float arg0, float arg1, float arg2) => text = FormatArgs(sourceText, arg0, arg1, arg2);

        public void SetText(System.Text.StringBuilder sourceText) => text = sourceText?.ToString();

        public void SetText(char[] sourceText) => text = sourceText == null ? string.Empty : new string(sourceText);

        // TMP's format: {0}, {1}, {2}, optionally {0:2} for decimal places.
        private static string FormatArgs(string source, params float[] args)
        {
            if (source == null)
                return string.Empty;
            var sb = new System.Text.StringBuilder(source.Length);
            for (int i = 0; i < source.Length; i++)
            {
                if (source[i] == '{')
                {
                    int close = source.IndexOf('}', i);
                    if (close > i)
                    {
                        string inner = source.Substring(i + 1, close - i - 1);
                        string[] parts = inner.Split(':');
                        if (int.TryParse(parts[0], out int index) && index >= 0 && index < args.Length)
                        {
                            int decimals = parts.Length > 1 && int.TryParse(parts[1], out int d) ? d : -1;
                            sb.Append(decimals >= 0 ? args[index].ToString("F" + decimals, CultureInfo.InvariantCulture) : args[index].ToString(CultureInfo.InvariantCulture));
                            i = close;
                            continue;
                        }
                    }
                }
                sb.Append(source[i]);
            }
            return sb.ToString();
        }
    }
}
