// Stand-in for Unity's UnityEngine.UIElements.Scroller (UI Toolkit): a scroll bar: a slider with low and high buttons.
using System;

namespace UnityEngine.UIElements
{
    public class Scroller : VisualElement
    {
        public static readonly string ussClassName = "unity-scroller";
        public static readonly string horizontalVariantUssClassName = ussClassName + "--horizontal";
        public static readonly string verticalVariantUssClassName = ussClassName + "--vertical";
        public static readonly string sliderUssClassName = ussClassName + "__slider";
        public static readonly string lowButtonUssClassName = ussClassName + "__low-button";
        public static readonly string highButtonUssClassName = ussClassName + "__high-button";

        public event Action<float> valueChanged;

        public Scroller() : this(0f, 0f, null) { }

        public Scroller(float lowValue, float highValue, Action<float> valueChanged, SliderDirection direction = SliderDirection.Vertical)
        {
            AddToClassList(ussClassName);
            EnableInClassList(horizontalVariantUssClassName, direction == SliderDirection.Horizontal);
            EnableInClassList(verticalVariantUssClassName, direction == SliderDirection.Vertical);
            this.valueChanged = valueChanged;
            slider = new Slider(lowValue, highValue, direction) { name = "unity-slider" };
            slider.AddToClassList(sliderUssClassName);
            slider.RegisterValueChangedCallback(OnSliderValueChange);
            lowButton = new RepeatButton(ScrollPageUp, 250L, 30L) { name = "unity-low-button" };
            lowButton.AddToClassList(lowButtonUssClassName);
            highButton = new RepeatButton(ScrollPageDown, 250L, 30L) { name = "unity-high-button" };
            highButton.AddToClassList(highButtonUssClassName);
            hierarchy.Add(lowButton);
            hierarchy.Add(highButton);
            hierarchy.Add(slider);
        }

        public Slider slider { get; }
        public RepeatButton lowButton { get; }
        public RepeatButton highButton { get; }

        public float value
        {
            get => slider.value;
            set => slider.value = value;
        }

        public float lowValue
        {
            get => slider.lowValue;
            set => slider.lowValue = value;
        }

        public float highValue
        {
            get => slider.highValue;
            set => slider.highValue = value;
        }

        public SliderDirection direction
        {
            get => slider.direction;
            set => slider.direction = value;
        }

        /// <summary>
        /// Empty in this stub; in Unity it sizes the slider's dragger as a ratio of the total
        /// range, and a factor above 1 disables the scroller.
        /// </summary>
        public void Adjust(float factor) { }

        private void OnSliderValueChange(ChangeEvent<float> evt)
        {
            valueChanged?.Invoke(evt.newValue);
        }

        public void ScrollPageUp() => ScrollPageUp(1f);

        public void ScrollPageDown() => ScrollPageDown(1f);

        public void ScrollPageUp(float factor) => value -= factor * (slider.pageSize == 0f ? 1f : slider.pageSize);

        public void ScrollPageDown(float factor) => value += factor * (slider.pageSize == 0f ? 1f : slider.pageSize);

        [Serializable]
        public new class UxmlSerializedData : VisualElement.UxmlSerializedData
        {
            public override object CreateInstance() => new Scroller();
        }
    }
}
