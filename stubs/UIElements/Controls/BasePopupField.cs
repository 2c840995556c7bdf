// Stand-in for Unity's UnityEngine.UIElements.BasePopupField (UI Toolkit): a labelled field that picks its value from a list of choices.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    /// <summary>
    /// A labelled field that shows its current choice as text beside an arrow. It has no popup:
    /// unlike Unity, which opens a menu of the choices on click or submit, this stub builds no menu
    /// and changes the value only through code.
    /// </summary>
    public abstract class BasePopupField<TValueType, TValueChoice> : BaseField<TValueType>
    {
        public new static readonly string ussClassName = "unity-base-popup-field";
        public static readonly string textUssClassName = ussClassName + "__text";
        public static readonly string arrowUssClassName = ussClassName + "__arrow";
        public new static readonly string labelUssClassName = ussClassName + "__label";
        public new static readonly string inputUssClassName = ussClassName + "__input";

        internal List<TValueChoice> m_Choices;
        private readonly TextElement m_TextElement;
        private readonly VisualElement m_ArrowElement;

        internal Func<TValueChoice, string> m_FormatSelectedValueCallback;
        internal Func<TValueChoice, string> m_FormatListItemCallback;

        internal BasePopupField() : this(null) { }

        internal BasePopupField(string label) : base(label, null)
        {
            focusable = true;
            AddToClassList(ussClassName);
            labelElement.AddToClassList(labelUssClassName);
            m_TextElement = new TextElement { pickingMode = PickingMode.Ignore };
            m_TextElement.AddToClassList(textUssClassName);
            visualInput = new VisualElement();
            visualInput.AddToClassList(inputUssClassName);
            visualInput.Add(m_TextElement);
            m_ArrowElement = new VisualElement { pickingMode = PickingMode.Ignore };
            m_ArrowElement.AddToClassList(arrowUssClassName);
            visualInput.Add(m_ArrowElement);
            m_Choices = new List<TValueChoice>();
        }

        public virtual List<TValueChoice> choices
        {
            get => m_Choices;
            set
            {
                m_Choices = value ?? throw new ArgumentNullException(nameof(value));
                SetValueWithoutNotify(rawValue);
            }
        }

        public string text => m_TextElement.text;

        protected TextElement textElement => m_TextElement;

        internal abstract string GetValueToDisplay();

        internal abstract string GetListItemToDisplay(TValueType item);

        public override void SetValueWithoutNotify(TValueType newValue)
        {
            base.SetValueWithoutNotify(newValue);
            ((INotifyValueChanged<string>)m_TextElement).SetValueWithoutNotify(GetValueToDisplay());
        }
    }
}
