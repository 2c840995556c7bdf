// Stand-in for Unity's UnityEngine.UIElements.TextElement (UI Toolkit): an element that shows text.
namespace UnityEngine.UIElements
{
    public class TextElement : BindableElement, INotifyValueChanged<string>
    {
        public static readonly string ussClassName = "unity-text-element";
        public static readonly string selectableUssClassName = ussClassName + "__selectable";

        private string m_Text = string.Empty;

        public TextElement()
        {
            AddToClassList(ussClassName);
        }

        public virtual string text
        {
            get => ((INotifyValueChanged<string>)this).value;
            set => ((INotifyValueChanged<string>)this).value = value;
        }

        public bool enableRichText { get; set; } = true;

        public bool emojiFallbackSupport { get; set; } = true;

        public bool parseEscapeSequences { get; set; }

        public bool displayTooltipWhenElided { get; set; } = true;

        /// <summary>
        /// Always false in this stub, because nothing here sets it. Unity sets it when layout cuts
        /// the text short with an ellipsis.
        /// </summary>
        public bool isElided { get; private set; }

        public ITextSelection selection => m_Selection ??= new TextSelection();

        private TextSelection m_Selection;

        string INotifyValueChanged<string>.value
        {
            get => m_Text ?? string.Empty;
            set
            {
                string newValue = value ?? string.Empty;
                if (m_Text == newValue)
                    return;
                if (panel != null)
                {
                    string previous = m_Text;
                    ((INotifyValueChanged<string>)this).SetValueWithoutNotify(newValue);
                    using (ChangeEvent<string> evt = ChangeEvent<string>.GetPooled(previous, newValue))
                    {
                        evt.target = this;
                        SendEvent(evt);
                    }
                }
                else
                {
                    ((INotifyValueChanged<string>)this).SetValueWithoutNotify(newValue);
                }
            }
        }

        void INotifyValueChanged<string>.SetValueWithoutNotify(string newValue)
        {
            newValue = newValue ?? string.Empty;
            if (m_Text == newValue)
                return;
            m_Text = newValue;
            MarkDirtyRepaint();
            NotifyPropertyChanged("text");
        }

        public Vector2 MeasureTextSize(string textToMeasure, float width, MeasureMode widthMode, float height, MeasureMode heightMode)
        {
            // No text engine: a fixed advance per character of the current font size.
            float size = resolvedStyle.fontSize;
            return new Vector2((textToMeasure?.Length ?? 0) * size * 0.5f, size);
        }

        [System.Serializable]
        public new class UxmlSerializedData : VisualElement.UxmlSerializedData
        {
            [SerializeField] private string text;
            [SerializeField, UxmlIgnore, HideInInspector] private UxmlAttributeFlags text_UxmlAttributeFlags;

            public override object CreateInstance() => new TextElement();

            public override void Deserialize(object obj)
            {
                base.Deserialize(obj);
                if (ShouldWriteAttributeValue(text_UxmlAttributeFlags))
                    ((TextElement)obj).text = text;
            }
        }
    }
}
