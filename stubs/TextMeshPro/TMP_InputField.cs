// Stand-in for Unity's TMPro.TMP_InputField (TextMeshPro): a selectable TextMeshPro text input: text, caret, selection, validation and edit events.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ContentType
        {
            Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom
        }

        public enum LineType
        {
            SingleLine, MultiLineSubmit, MultiLineNewline
        }

        public enum CharacterValidation
        {
            None, Digit, Integer, Decimal, Alphanumeric, Name, Regex, EmailAddress, CustomValidator
        }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SelectionEvent : UnityEvent<string>
        {
        }

        private readonly TextEditBuffer m_Buffer = new TextEditBuffer();
        private bool m_Focused;

        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;

        public TMP_Text textComponent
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

        /// <summary>
        /// These events are auto-properties, which Unity does not serialize, so listeners wired in
        /// the Inspector are lost in this stub, unlike TMP's serialized events.
        /// </summary>
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public SelectionEvent onSelect { get; set; } = new SelectionEvent();
        public SelectionEvent onDeselect { get; set; } = new SelectionEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        /// <summary>
        /// Setting contentType only stores it here, while TMP also applies it to line type,
        /// character validation and keyboard type.
        /// </summary>
        public ContentType contentType { get; set; }
        public LineType lineType { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public TMP_InputValidator inputValidator { get; set; }
        public OnValidateInput onValidateInput { get; set; }
        public bool readOnly { get; set; }
        public bool richText { get; set; } = true;
        public TouchScreenKeyboardType keyboardType { get; set; }
        public bool multiLine => lineType != LineType.SingleLine;
        public bool isFocused => m_Focused;
        public bool shouldHideMobileInput { get; set; }
        public bool onFocusSelectAll { get; set; } = true;
        public bool resetOnDeActivation { get; set; } = true;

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

        /// <summary>
        /// TMP keeps stringPosition as an index into the source string and caretPosition as an
        /// index into the rendered characters, which differ when rich text tags are present. This
        /// stub maps both to the same buffer caret.
        /// </summary>
        public int stringPosition
        {
            get => m_Buffer.caret;
            set => m_Buffer.MoveTo(value);
        }

        public int caretPosition
        {
            get => m_Buffer.caret;
            set => m_Buffer.MoveTo(value);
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

        public int selectionStringAnchorPosition
        {
            get => m_Buffer.anchor;
            set => m_Buffer.anchor = value;
        }

        public int selectionStringFocusPosition
        {
            get => m_Buffer.caret;
            set => m_Buffer.caret = value;
        }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        protected virtual void SetText(string value, bool sendCallback = true)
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

        /// <summary>Checks one typed character with the onValidateInput callback, if set.</summary>
        protected char Validate(string text, int pos, char ch)
        {
            // Only onValidateInput is applied and characterValidation is ignored here, whereas TMP
            // rejects characters that break the Digit, Integer and other built-in rules.
            if (onValidateInput != null)
                return onValidateInput(text, pos, ch);
            return ch;
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable())
                return;
            // Focus is taken at once in this stub, while TMP defers activation to its next update.
            m_Focused = true;
            if (onFocusSelectAll)
                m_Buffer.SelectAll();
        }

        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!m_Focused)
                return;
            m_Focused = false;
            if (clearSelection)
                m_Buffer.MoveTo(m_Buffer.caret);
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

        /// <summary>Applies one keyboard event to the text, as typing into the focused field does; typed characters go through the validator.</summary>
        public void ProcessEvent(Event e)
        {
            if (readOnly || !IsInteractable())
                return;
            // The custom validator runs whenever it is set, without TMP's requirement that
            // characterValidation be CustomValidator.
            if (onValidateInput == null && inputValidator != null && e != null && e.type == EventType.KeyDown
                && e.character != '\0' && !char.IsControl(e.character))
            {
                // A custom validator inserts the accepted character itself and moves the caret.
                m_Buffer.DeleteSelection();
                string t = m_Buffer.text;
                int p = m_Buffer.caret;
                if (inputValidator.Validate(ref t, ref p, e.character) != '\0' && t != m_Buffer.text)
                {
                    m_Buffer.text = t;
                    m_Buffer.MoveTo(p);
                    UpdateLabel();
                    onValueChanged.Invoke(m_Buffer.text);
                }
                return;
            }
            bool changed = m_Buffer.Apply(e, multiLine, c => Validate(m_Buffer.text, m_Buffer.caret, c), out bool submit);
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

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
                return;
            onSubmit.Invoke(m_Buffer.text);
            DeactivateInputField();
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            onSelect.Invoke(m_Buffer.text);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
            onDeselect.Invoke(m_Buffer.text);
        }
    }
}
