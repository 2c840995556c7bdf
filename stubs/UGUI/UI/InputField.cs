// Stand-in for Unity's UnityEngine.UI.InputField (uGUI): a selectable single- or multi-line text input.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, ISubmitHandler, IPointerClickHandler
    {
        public enum ContentType
        {
            Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom
        }

        public enum LineType
        {
            SingleLine, MultiLineSubmit, MultiLineNewline
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class EndEditEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private readonly TextEditBuffer m_Buffer = new TextEditBuffer();
        private bool m_Focused;

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;

        public Text textComponent
        {
            get => m_TextComponent;
            set
            {
                m_TextComponent = value;
                UpdateLabel();
            }
        }

        public Graphic placeholder
        {
            get => m_Placeholder;
            set
            {
                m_Placeholder = value;
                UpdateLabel();
            }
        }

        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public EndEditEvent onEndEdit { get; set; } = new EndEditEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public ContentType contentType { get; set; }
        public LineType lineType { get; set; }
        public bool readOnly { get; set; }
        public bool multiLine => lineType != LineType.SingleLine;
        public bool isFocused => m_Focused;

        public int characterLimit
        {
            get => m_Buffer.characterLimit;
            set => m_Buffer.characterLimit = value;
        }

        public string text
        {
            get => m_Buffer.text;
            set => SetText(value, true);
        }

        public int caretPosition
        {
            get => m_Buffer.caret;
            set
            {
                m_Buffer.MoveTo(value);
            }
        }

        public int selectionAnchorPosition
        {
            get => m_Buffer.anchor;
            set => m_Buffer.anchor = value;
        }

        public int selectionFocusPosition
        {
            get => m_Buffer.caret;
            set => m_Buffer.caret = value;
        }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        /// <summary>
        /// Only null, truncation and the unchanged check are handled here; Unity also strips line
        /// breaks and tabs in single-line mode and validates each character against the content
        /// type.
        /// </summary>
        private void SetText(string value, bool sendCallback)
        {
            value ??= string.Empty;
            if (characterLimit > 0 && value.Length > characterLimit)
                value = value.Substring(0, characterLimit);
            if (m_Buffer.text == value)
                return;
            m_Buffer.text = value;
            UpdateLabel();
            if (sendCallback)
                onValueChanged.Invoke(value);
        }

        /// <summary>
        /// Focus and select-all happen at once here; Unity defers activation to its next
        /// LateUpdate, so isFocused stays false until then.
        /// </summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable())
                return;
            m_Focused = true;
            m_Buffer.SelectAll();
        }

        public void DeactivateInputField()
        {
            if (!m_Focused)
                return;
            m_Focused = false;
            onEndEdit.Invoke(m_Buffer.text);
        }

        public void MoveTextEnd(bool shift)
        {
            if (shift) m_Buffer.caret = m_Buffer.text.Length;
            else m_Buffer.MoveTo(m_Buffer.text.Length);
        }

        public void MoveTextStart(bool shift)
        {
            if (shift) m_Buffer.caret = 0;
            else m_Buffer.MoveTo(0);
        }

        public void ForceLabelUpdate() => UpdateLabel();

        /// <summary>Applies one keyboard event to the text, as typing into the focused field does.</summary>
        public void ProcessEvent(Event e)
        {
            if (readOnly || !IsInteractable())
                return;
            bool changed = m_Buffer.Apply(e, multiLine, c => ValidateChar(c), out bool submit);
            if (changed)
            {
                UpdateLabel();
                onValueChanged.Invoke(m_Buffer.text);
            }
            if (submit)
            {
                onSubmit.Invoke(m_Buffer.text);
                DeactivateInputField();
            }
        }

        private char ValidateChar(char c)
        {
            switch (contentType)
            {
                case ContentType.IntegerNumber: return char.IsDigit(c) || (c == '-' && m_Buffer.caret == 0) ? c : '\0';
                case ContentType.DecimalNumber: return char.IsDigit(c) || c == '.' || c == ',' || (c == '-' && m_Buffer.caret == 0) ? c : '\0';
                case ContentType.Alphanumeric: return char.IsLetterOrDigit(c) ? c : '\0';
                case ContentType.Pin: return char.IsDigit(c) ? c : '\0';
                default: return c;
            }
        }

        protected void UpdateLabel()
        {
            if (m_TextComponent != null)
                m_TextComponent.text = contentType == ContentType.Password ? new string('*', m_Buffer.text.Length) : m_Buffer.text;
            if (m_Placeholder != null)
                m_Placeholder.enabled = string.IsNullOrEmpty(m_Buffer.text);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            ActivateInputField();
        }

        /// <summary>
        /// Unity only schedules activation when the field is not focused; this stub invokes
        /// onSubmit and ends editing instead.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
                return;
            onSubmit.Invoke(m_Buffer.text);
            DeactivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }
    }
}
