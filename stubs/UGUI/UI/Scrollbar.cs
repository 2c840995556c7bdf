// Stand-in for Unity's UnityEngine.UI.Scrollbar (uGUI): a selectable scroll position with a handle size.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        public enum Direction
        {
            LeftToRight,
            RightToLeft,
            BottomToTop,
            TopToBottom
        }

        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_Value;
        [SerializeField] private float m_Size = 0.2f;
        [SerializeField] private int m_NumberOfSteps;
        [SerializeField] private ScrollEvent m_OnValueChanged = new ScrollEvent();

        public RectTransform handleRect { get; set; }

        public Direction direction { get; set; } = Direction.LeftToRight;

        public float value
        {
            get
            {
                float v = m_Value;
                if (m_NumberOfSteps > 1)
                    v = Mathf.Round(v * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
                return v;
            }
            set => Set(value);
        }

        public float size
        {
            get => m_Size;
            set => m_Size = Mathf.Clamp01(value);
        }

        public int numberOfSteps
        {
            get => m_NumberOfSteps;
            set => m_NumberOfSteps = value;
        }

        public ScrollEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        /// <summary>
        /// Unlike Unity, handleRect is never moved or resized when the value changes.
        /// </summary>
        private void Set(float input, bool sendCallback = true)
        {
            float current = m_Value;
            m_Value = Mathf.Clamp01(input);
            if (current == value)
                return;
            if (sendCallback)
                m_OnValueChanged.Invoke(value);
        }
    }
}
