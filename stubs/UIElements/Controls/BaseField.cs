// Stand-in for Unity's UnityEngine.UIElements.BaseField (UI Toolkit): a labelled field holding a value; sends ChangeEvent when the value changes.
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public abstract class BaseField<TValueType> : BindableElement, INotifyValueChanged<TValueType>, IMixedValueSupport
    {
        public static readonly string ussClassName = "unity-base-field";
        public static readonly string labelUssClassName = ussClassName + "__label";
        public static readonly string inputUssClassName = ussClassName + "__input";
        public static readonly string noLabelVariantUssClassName = ussClassName + "--no-label";
        public static readonly string labelDraggerVariantUssClassName = labelUssClassName + "--with-dragger";
        public static readonly string mixedValueLabelUssClassName = labelUssClassName + "--mixed-value";
        public static readonly string alignedFieldUssClassName = ussClassName + "__aligned";

        private VisualElement m_VisualInput;
        private TValueType m_Value;

        protected BaseField(string label, VisualElement visualInput)
        {
            focusable = true;
            tabIndex = 0;
            delegatesFocus = true;
            AddToClassList(ussClassName);
            labelElement = new Label { focusable = true, tabIndex = -1 };
            labelElement.AddToClassList(labelUssClassName);
            if (label != null)
                this.label = label;
            else
                AddToClassList(noLabelVariantUssClassName);
            if (visualInput != null)
                this.visualInput = visualInput;
        }

        protected internal VisualElement visualInput
        {
            get => m_VisualInput;
            set
            {
                if (m_VisualInput != null)
                {
                    if (m_VisualInput.parent == this)
                        m_VisualInput.RemoveFromHierarchy();
                    m_VisualInput = null;
                }
                if (value != null)
                {
                    m_VisualInput = value;
                    m_VisualInput.AddToClassList(inputUssClassName);
                    hierarchy.Add(m_VisualInput);
                }
            }
        }

        protected TValueType rawValue
        {
            get => m_Value;
            set => m_Value = value;
        }

        public virtual TValueType value
        {
            get => m_Value;
            set
            {
                if (EqualityComparer<TValueType>.Default.Equals(m_Value, value))
                    return;
                if (panel != null)
                {
                    TValueType previous = m_Value;
                    SetValueWithoutNotify(value);
                    using (ChangeEvent<TValueType> evt = ChangeEvent<TValueType>.GetPooled(previous, m_Value))
                    {
                        evt.target = this;
                        SendEvent(evt);
                    }
                    NotifyPropertyChanged("value");
                }
                else
                {
                    SetValueWithoutNotify(value);
                }
            }
        }

        public Label labelElement { get; private set; }

        public string label
        {
            get => labelElement.text;
            set
            {
                if (labelElement.text == value)
                    return;
                labelElement.text = value;
                if (string.IsNullOrEmpty(value))
                {
                    AddToClassList(noLabelVariantUssClassName);
                    labelElement.RemoveFromHierarchy();
                }
                else if (!Contains(labelElement))
                {
                    hierarchy.Insert(0, labelElement);
                    RemoveFromClassList(noLabelVariantUssClassName);
                }
                NotifyPropertyChanged("label");
            }
        }

        /// <summary>
        /// A plain stored flag in this stub. Setting it neither calls UpdateMixedValueContent nor
        /// changes the label's mixed-value state, as Unity's BaseField does.
        /// </summary>
        public bool showMixedValue { get; set; }

        public virtual void SetValueWithoutNotify(TValueType newValue)
        {
            m_Value = newValue;
            UpdateMixedValueContent();
            MarkDirtyRepaint();
        }

        protected virtual void UpdateMixedValueContent() { }

        [System.Serializable]
        public new abstract class UxmlSerializedData : VisualElement.UxmlSerializedData
        {
            [SerializeField] private string label;
            [SerializeField, UxmlIgnore, HideInInspector] private UxmlAttributeFlags label_UxmlAttributeFlags;

            public override void Deserialize(object obj)
            {
                base.Deserialize(obj);
                if (ShouldWriteAttributeValue(label_UxmlAttributeFlags))
                    ((BaseField<TValueType>)obj).label = label;
            }
        }
    }
}
