// Stand-in for Unity's UnityEngine.UIElements.TextInputBaseField (UI Toolkit): a labelled text input; typed text becomes the value at once, or on commit when delayed.
using System;

namespace UnityEngine.UIElements
{
    public abstract class TextInputBaseField<TValueType> : BaseField<TValueType>
    {
        public new static readonly string ussClassName = "unity-base-text-field";
        public new static readonly string labelUssClassName = ussClassName + "__label";
        public new static readonly string inputUssClassName = ussClassName + "__input";
        public static readonly string singleLineInputUssClassName = inputUssClassName + "--single-line";
        public static readonly string multilineInputUssClassName = inputUssClassName + "--multiline";
        public static readonly string placeholderUssClassName = ussClassName + "__placeholder";
        public static readonly string textInputUssName = "unity-text-input";

        private readonly TextInputBase m_TextInputBase;
        private bool m_UpdatingText;

        protected TextInputBaseField(int maxLength, char maskChar, TextInputBase textInputBase) : this(null, maxLength, maskChar, textInputBase) { }

        protected TextInputBaseField(string label, int maxLength, char maskChar, TextInputBase textInputBase) : base(label, textInputBase)
        {
            tabIndex = 0;
            delegatesFocus = true;
            AddToClassList(ussClassName);
            labelElement.AddToClassList(labelUssClassName);
            visualInput.AddToClassList(inputUssClassName);
            visualInput.AddToClassList(singleLineInputUssClassName);
            m_TextInputBase = textInputBase;
            m_TextInputBase.owner = this;
            this.maxLength = maxLength;
            this.maskChar = maskChar;
            RegisterCallback<BlurEvent>(_ => { if (isDelayed) CommitText(); }, TrickleDown.NoTrickleDown);
            RegisterCallback<FocusOutEvent>(_ => { if (isDelayed) CommitText(); }, TrickleDown.NoTrickleDown);
            RegisterCallback<NavigationSubmitEvent>(_ => CommitText());
        }

        protected TextInputBase textInputBase => m_TextInputBase;

        public string text
        {
            get => m_TextInputBase.text;
            protected internal set
            {
                string newText = value ?? string.Empty;
                if (maxLength >= 0 && newText.Length > maxLength)
                    newText = newText.Substring(0, maxLength);
                m_TextInputBase.text = newText;
                if (!m_UpdatingText && !isDelayed)
                    CommitText();
            }
        }

        /// <summary>Turns the current text into the value, as Enter or losing focus does.</summary>
        internal void CommitText()
        {
            if (isReadOnly || m_UpdatingText)
                return;
            TValueType parsed = m_TextInputBase.ToValue(text);
            value = parsed;
        }

        public bool isReadOnly { get; set; }

        /// <summary>
        /// Here the flag is only stored. Nothing masks the shown text, unlike Unity, which shows
        /// maskChar in place of each character of a password field.
        /// </summary>
        public bool isPasswordField { get; set; }

        public bool autoCorrection { get; set; }

        public bool hideMobileInput { get; set; }

        public TouchScreenKeyboardType keyboardType { get; set; }

        public int maxLength { get; set; } = -1;

        public bool isDelayed { get; set; }

        public char maskChar { get; set; } = '*';

        public bool selectAllOnFocus { get; set; } = true;

        public bool selectAllOnMouseUp { get; set; } = true;

        public bool doubleClickSelectsWord { get; set; } = true;

        public bool tripleClickSelectsLine { get; set; } = true;

        public bool emojiFallbackSupport { get; set; } = true;

        public ScrollerVisibility verticalScrollerVisibility { get; set; } = ScrollerVisibility.Hidden;

        public int cursorIndex => textSelection.cursorIndex;

        public int selectIndex => textSelection.selectIndex;

        public ITextSelection textSelection => m_TextInputBase.textElement.selection;

        public ITextEdition textEdition => m_TextInputBase;

        public string placeholderText
        {
            get => m_TextInputBase.placeholder;
            set => m_TextInputBase.placeholder = value;
        }

        public void SelectAll() => textSelection.SelectAll();

        public void SelectNone() => textSelection.SelectNone();

        public void SelectRange(int cursorIndex, int selectionIndex) => textSelection.SelectRange(cursorIndex, selectionIndex);

        public override void SetValueWithoutNotify(TValueType newValue)
        {
            base.SetValueWithoutNotify(newValue);
            m_UpdatingText = true;
            try
            {
                string s = m_TextInputBase.FromValue(newValue);
                m_TextInputBase.text = s ?? string.Empty;
            }
            finally
            {
                m_UpdatingText = false;
            }
        }

        protected virtual TValueType StringToValue(string str) => throw new NotSupportedException();

        protected virtual string ValueToString(TValueType value) => value?.ToString();

        internal TValueType StringToValueInternal(string str) => StringToValue(str);

        internal string ValueToStringInternal(TValueType value) => ValueToString(value);

        protected abstract class TextInputBase : VisualElement, ITextEdition
        {
            private readonly TextElement m_TextElement;

            protected TextInputBase()
            {
                delegatesFocus = true;
                focusable = true;
                AddToClassList(inputUssClassName);
                AddToClassList(textInputUssName);
                m_TextElement = new TextElement { pickingMode = PickingMode.Ignore };
                m_TextElement.selection.isSelectable = true;
                hierarchy.Add(m_TextElement);
            }

            internal TextInputBaseField<TValueType> owner { get; set; }

            internal TextElement textElement => m_TextElement;

            public string text
            {
                get => m_TextElement.text;
                set => ((INotifyValueChanged<string>)m_TextElement).SetValueWithoutNotify(value);
            }

            public string placeholder { get; set; }

            public bool hidePlaceholderOnFocus { get; set; }

            public bool isReadOnly
            {
                get => owner?.isReadOnly ?? false;
                set { if (owner != null) owner.isReadOnly = value; }
            }

            public int maxLength
            {
                get => owner?.maxLength ?? -1;
                set { if (owner != null) owner.maxLength = value; }
            }

            public bool isDelayed
            {
                get => owner?.isDelayed ?? false;
                set { if (owner != null) owner.isDelayed = value; }
            }

            public char maskChar { get; set; } = '*';

            public bool isPassword { get; set; }

            public bool multiline { get; set; }

            public Func<string, string> AcceptCharacter { get; set; }

            public Action<bool> UpdateScrollOffset { get; set; }

            public Action<bool> UpdateValueFromText { get; set; }

            public Action UpdateTextFromValue { get; set; }

            public Action MoveFocusToCompositeRoot { get; set; }

            internal TValueType ToValue(string str) => StringToValue(str);

            internal string FromValue(TValueType value) => owner != null ? owner.ValueToStringInternal(value) : value?.ToString();

            protected virtual TValueType StringToValue(string str) => owner != null ? owner.StringToValueInternal(str) : default;

            public void ResetValueAndText() => text = string.Empty;

            /// <summary>
            /// Save and Restore do nothing in this stub. In Unity they keep the current text so
            /// that it can be brought back, for example when Escape cancels an edit.
            /// </summary>
            public void SaveValueAndText() { }

            public void RestoreValueAndText() { }
        }
    }
}
