// Stand-in for Unity's UnityEngine.UI.Text (uGUI): a graphic showing text with a legacy font.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;

        public virtual string text
        {
            get => m_Text;
            set
            {
                value ??= string.Empty;
                if (m_Text == value)
                    return;
                m_Text = value;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public Font font { get; set; }

        public int fontSize { get; set; } = 14;

        public FontStyle fontStyle { get; set; }

        public bool supportRichText { get; set; } = true;

        public bool resizeTextForBestFit { get; set; }

        public int resizeTextMinSize { get; set; } = 10;

        public int resizeTextMaxSize { get; set; } = 40;

        public float lineSpacing { get; set; } = 1f;

        /// <summary>No text engine: a fixed advance per character of the font size.</summary>
        public virtual float preferredWidth => (m_Text?.Length ?? 0) * fontSize * 0.5f;

        public virtual float preferredHeight => fontSize * 1.2f;
    }
}
