// Stand-in for Unity's UnityEngine.UIElements.AbstractProgressBar (UI Toolkit): a progress bar with a title and a value between a low and a high value.
using System;

namespace UnityEngine.UIElements
{
    public abstract class AbstractProgressBar : BindableElement, INotifyValueChanged<float>
    {
        public static readonly string ussClassName = "unity-progress-bar";
        public static readonly string containerUssClassName = ussClassName + "__container";
        public static readonly string titleUssClassName = ussClassName + "__title";
        public static readonly string titleContainerUssClassName = ussClassName + "__title-container";
        public static readonly string progressUssClassName = ussClassName + "__progress";
        public static readonly string backgroundUssClassName = ussClassName + "__background";

        private readonly Label m_Title;
        private readonly VisualElement m_Progress;
        private float m_Value;
        private float m_LowValue;
        private float m_HighValue = 100f;

        protected AbstractProgressBar()
        {
            AddToClassList(ussClassName);
            var container = new VisualElement { name = ussClassName };
            container.AddToClassList(containerUssClassName);
            var background = new VisualElement();
            background.AddToClassList(backgroundUssClassName);
            container.Add(background);
            m_Progress = new VisualElement();
            m_Progress.AddToClassList(progressUssClassName);
            background.Add(m_Progress);
            var titleContainer = new VisualElement();
            titleContainer.AddToClassList(titleContainerUssClassName);
            background.Add(titleContainer);
            m_Title = new Label();
            m_Title.AddToClassList(titleUssClassName);
            titleContainer.Add(m_Title);
            hierarchy.Add(container);
        }

        public string title
        {
            get => m_Title.text;
            set => m_Title.text = value;
        }

        public float lowValue
        {
            get => m_LowValue;
            set
            {
                m_LowValue = value;
                SetProgress(m_Value);
            }
        }

        public float highValue
        {
            get => m_HighValue;
            set
            {
                m_HighValue = value;
                SetProgress(m_Value);
            }
        }

        public virtual float value
        {
            get => m_Value;
            set
            {
                if (m_Value.Equals(value))
                    return;
                if (panel != null)
                {
                    float previous = m_Value;
                    SetValueWithoutNotify(value);
                    using (ChangeEvent<float> evt = ChangeEvent<float>.GetPooled(previous, m_Value))
                    {
                        evt.target = this;
                        SendEvent(evt);
                    }
                }
                else
                {
                    SetValueWithoutNotify(value);
                }
            }
        }

        public void SetValueWithoutNotify(float newValue)
        {
            m_Value = newValue;
            SetProgress(newValue);
        }

        /// <summary>
        /// Sets the bar's right inset as a percentage of the range, so it needs no layout. For
        /// example, low 0, high 100 and value 25 give a fraction of 0.25 and a right inset of 75%;
        /// an empty range gives 0. Unity instead clamps the value and computes a pixel inset from
        /// the background's laid-out width, and recomputes it when the geometry changes.
        /// </summary>
        private void SetProgress(float p)
        {
            float range = m_HighValue - m_LowValue;
            float fraction = range == 0f ? 0f : Math.Clamp((p - m_LowValue) / range, 0f, 1f);
            m_Progress.style.right = Length.Percent((1f - fraction) * 100f);
        }
    }
}
