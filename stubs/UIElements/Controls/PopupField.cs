// Stand-in for Unity's UnityEngine.UIElements.PopupField (UI Toolkit): a labelled field whose value is one of its choices, chosen by value or index.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public class PopupField<T> : BasePopupField<T, T>
    {
        public new static readonly string ussClassName = "unity-popup-field";
        public new static readonly string labelUssClassName = ussClassName + "__label";
        public new static readonly string inputUssClassName = ussClassName + "__input";

        internal const int kPopupFieldDefaultIndex = -1;

        private int m_Index = kPopupFieldDefaultIndex;

        public PopupField() : this(null) { }

        public PopupField(string label = null) : base(label)
        {
            AddToClassList(ussClassName);
            labelElement.AddToClassList(labelUssClassName);
            visualInput.AddToClassList(inputUssClassName);
        }

        public PopupField(List<T> choices, T defaultValue, Func<T, string> formatSelectedValueCallback = null, Func<T, string> formatListItemCallback = null)
            : this(null, choices, defaultValue, formatSelectedValueCallback, formatListItemCallback) { }

        public PopupField(string label, List<T> choices, T defaultValue, Func<T, string> formatSelectedValueCallback = null, Func<T, string> formatListItemCallback = null)
            : this(label)
        {
            if (defaultValue == null)
                throw new ArgumentNullException(nameof(defaultValue));
            this.choices = choices;
            if (!m_Choices.Contains(defaultValue))
                throw new ArgumentException($"Default value {defaultValue} is not present in the list of possible values");
            SetValueWithoutNotify(defaultValue);
            this.formatListItemCallback = formatListItemCallback;
            this.formatSelectedValueCallback = formatSelectedValueCallback;
        }

        public PopupField(List<T> choices, int defaultIndex, Func<T, string> formatSelectedValueCallback = null, Func<T, string> formatListItemCallback = null)
            : this(null, choices, defaultIndex, formatSelectedValueCallback, formatListItemCallback) { }

        public PopupField(string label, List<T> choices, int defaultIndex, Func<T, string> formatSelectedValueCallback = null, Func<T, string> formatListItemCallback = null)
            : this(label)
        {
            this.choices = choices;
            index = defaultIndex;
            this.formatListItemCallback = formatListItemCallback;
            this.formatSelectedValueCallback = formatSelectedValueCallback;
        }

        public virtual Func<T, string> formatSelectedValueCallback
        {
            get => m_FormatSelectedValueCallback;
            set
            {
                m_FormatSelectedValueCallback = value;
                ((INotifyValueChanged<string>)textElement).SetValueWithoutNotify(GetValueToDisplay());
            }
        }

        public virtual Func<T, string> formatListItemCallback
        {
            get => m_FormatListItemCallback;
            set => m_FormatListItemCallback = value;
        }

        public override T value
        {
            get => base.value;
            set
            {
                m_Index = m_Choices?.IndexOf(value) ?? kPopupFieldDefaultIndex;
                base.value = value;
            }
        }

        public override void SetValueWithoutNotify(T newValue)
        {
            m_Index = m_Choices?.IndexOf(newValue) ?? kPopupFieldDefaultIndex;
            base.SetValueWithoutNotify(newValue);
        }

        public int index
        {
            get => m_Index;
            set
            {
                if (value == m_Index)
                    return;
                m_Index = value;
                if (m_Index >= 0 && m_Choices != null && m_Index < m_Choices.Count)
                    this.value = m_Choices[m_Index];
                else
                    this.value = default;
            }
        }

        internal override string GetValueToDisplay()
        {
            if (m_FormatSelectedValueCallback != null)
                return m_FormatSelectedValueCallback(value);
            return value?.ToString() ?? string.Empty;
        }

        internal override string GetListItemToDisplay(T item)
        {
            if (m_FormatListItemCallback != null)
                return m_FormatListItemCallback(item);
            return item != null && m_Choices.Contains(item) ? item.ToString() : string.Empty;
        }
    }
}
