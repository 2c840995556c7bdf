// Stand-in for Unity's UnityEngine.UIElements.BaseSlider (UI Toolkit): a labelled value between a low and a high value; the value is clamped to the range.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public abstract class BaseSlider<TValueType> : BaseField<TValueType> where TValueType : IComparable<TValueType>
    {
        public new static readonly string ussClassName = "unity-base-slider";
        public new static readonly string labelUssClassName = ussClassName + "__label";
        public new static readonly string inputUssClassName = ussClassName + "__input";
        public static readonly string horizontalVariantUssClassName = ussClassName + "--horizontal";
        public static readonly string verticalVariantUssClassName = ussClassName + "--vertical";
        public static readonly string dragContainerUssClassName = ussClassName + "__drag-container";
        public static readonly string trackerUssClassName = ussClassName + "__tracker";
        public static readonly string draggerUssClassName = ussClassName + "__dragger";
        public static readonly string draggerBorderUssClassName = ussClassName + "__dragger-border";
        public static readonly string textFieldClassName = ussClassName + "__text-field";
        public static readonly string fillUssClassName = ussClassName + "__fill";

        private TValueType m_LowValue;
        private TValueType m_HighValue;
        private SliderDirection m_Direction;
        private VisualElement m_Fill;

        internal BaseSlider(string label, TValueType start, TValueType end, SliderDirection direction = SliderDirection.Horizontal, float pageSize = 0f)
            : base(label, null)
        {
            AddToClassList(ussClassName);
            labelElement.AddToClassList(labelUssClassName);
            visualInput = new VisualElement { pickingMode = PickingMode.Position };
            visualInput.AddToClassList(inputUssClassName);
            dragContainer = new VisualElement { name = "unity-drag-container" };
            dragContainer.AddToClassList(dragContainerUssClassName);
            visualInput.Add(dragContainer);
            trackElement = new VisualElement { name = "unity-tracker", pickingMode = PickingMode.Ignore };
            trackElement.AddToClassList(trackerUssClassName);
            dragContainer.Add(trackElement);
            dragBorderElement = new VisualElement { name = "unity-dragger-border", pickingMode = PickingMode.Ignore };
            dragBorderElement.AddToClassList(draggerBorderUssClassName);
            dragContainer.Add(dragBorderElement);
            dragElement = new VisualElement { name = "unity-dragger", pickingMode = PickingMode.Ignore };
            dragElement.AddToClassList(draggerUssClassName);
            dragContainer.Add(dragElement);
            m_LowValue = start;
            m_HighValue = end;
            this.direction = direction;
            this.pageSize = pageSize;
        }

        internal VisualElement dragContainer { get; }
        internal VisualElement dragElement { get; }
        internal VisualElement trackElement { get; }
        internal VisualElement dragBorderElement { get; }

        public TValueType lowValue
        {
            get => m_LowValue;
            set
            {
                if (EqualityComparer<TValueType>.Default.Equals(m_LowValue, value))
                    return;
                m_LowValue = value;
                ClampValue();
            }
        }

        public TValueType highValue
        {
            get => m_HighValue;
            set
            {
                if (EqualityComparer<TValueType>.Default.Equals(m_HighValue, value))
                    return;
                m_HighValue = value;
                ClampValue();
            }
        }

        public TValueType range => SliderRange();

        public virtual float pageSize { get; set; }

        /// <summary>
        /// A plain stored flag here. No text field is created, while Unity's BaseSlider adds an
        /// editable field beside the track when this is true.
        /// </summary>
        public bool showInputField { get; set; }

        public bool inverted { get; set; }

        public bool fill
        {
            get => m_Fill != null;
            set
            {
                if (value && m_Fill == null)
                {
                    m_Fill = new VisualElement { name = "unity-fill", pickingMode = PickingMode.Ignore };
                    m_Fill.AddToClassList(fillUssClassName);
                    trackElement.Add(m_Fill);
                }
                else if (!value && m_Fill != null)
                {
                    m_Fill.RemoveFromHierarchy();
                    m_Fill = null;
                }
            }
        }

        public SliderDirection direction
        {
            get => m_Direction;
            set
            {
                m_Direction = value;
                EnableInClassList(horizontalVariantUssClassName, value == SliderDirection.Horizontal);
                EnableInClassList(verticalVariantUssClassName, value == SliderDirection.Vertical);
            }
        }

        public override TValueType value
        {
            get => base.value;
            set => base.value = GetClampedValue(value);
        }

        public override void SetValueWithoutNotify(TValueType newValue)
        {
            // This stub only stores the clamped value. The dragger never moves, while Unity's
            // BaseSlider repositions it and refreshes its input field after each set.
            base.SetValueWithoutNotify(GetClampedValue(newValue));
        }

        private TValueType GetClampedValue(TValueType newValue)
        {
            TValueType lowest = lowValue, highest = highValue;
            if (lowest.CompareTo(highest) > 0)
            {
                TValueType t = lowest;
                lowest = highest;
                highest = t;
            }
            if (newValue.CompareTo(lowest) < 0) return lowest;
            if (newValue.CompareTo(highest) > 0) return highest;
            return newValue;
        }

        private void ClampValue()
        {
            TValueType clamped = GetClampedValue(rawValue);
            if (!EqualityComparer<TValueType>.Default.Equals(clamped, rawValue))
                value = clamped;
        }

        /// <summary>
        /// Empty in this stub. Unity's BaseSlider resizes the dragger along the track by this
        /// factor.
        /// </summary>
        public void AdjustDragElement(float factor) { }

        internal abstract TValueType SliderLerpUnclamped(TValueType a, TValueType b, float interpolant);

        internal abstract float SliderNormalizeValue(TValueType currentValue, TValueType lowerValue, TValueType higherValue);

        internal abstract TValueType SliderRange();

        /// <summary>Sets the value from a normalized position (0..1) along the track, as a drag would.</summary>
        internal void SetValueFromNormalized(float normalized)
        {
            if (inverted)
                normalized = 1f - normalized;
            value = SliderLerpUnclamped(lowValue, highValue, Math.Clamp(normalized, 0f, 1f));
        }

        public abstract void ApplyInputDeviceDelta(Vector3 delta, DeltaSpeed speed, TValueType startValue);
    }
}
