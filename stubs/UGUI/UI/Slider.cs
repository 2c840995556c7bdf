// Stand-in for Unity's UnityEngine.UI.Slider (uGUI): a selectable value between a minimum and a maximum.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public enum Direction
        {
            LeftToRight,
            RightToLeft,
            BottomToTop,
            TopToBottom
        }

        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public RectTransform fillRect { get; set; }

        public RectTransform handleRect { get; set; }

        public Direction direction { get; set; } = Direction.LeftToRight;

        public float minValue
        {
            get => m_MinValue;
            set
            {
                m_MinValue = value;
                Set(m_Value);
            }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                m_MaxValue = value;
                Set(m_Value);
            }
        }

        public bool wholeNumbers
        {
            get => m_WholeNumbers;
            set
            {
                m_WholeNumbers = value;
                Set(m_Value);
            }
        }

        public virtual float value
        {
            get => wholeNumbers ? Mathf.Round(m_Value) : m_Value;
            set => Set(value);
        }

        public float normalizedValue
        {
            get => Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, value);
            set => this.value = Mathf.Lerp(minValue, maxValue, value);
        }

        public SliderEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        private float ClampValue(float input)
        {
            float newValue = Mathf.Clamp(input, minValue, maxValue);
            return wholeNumbers ? Mathf.Round(newValue) : newValue;
        }

        protected virtual void Set(float input, bool sendCallback = true)
        {
            float newValue = ClampValue(input);
            if (m_Value == newValue)
                return;
            // Unlike Unity, fillRect and handleRect are never moved to show the new value.
            m_Value = newValue;
            if (sendCallback)
                m_OnValueChanged.Invoke(newValue);
        }
    }
}
