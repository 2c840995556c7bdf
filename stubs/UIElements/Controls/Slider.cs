// Stand-in for Unity's UnityEngine.UIElements.Slider (UI Toolkit): a float slider.
using System;

namespace UnityEngine.UIElements
{
    public class Slider : BaseSlider<float>
    {
        public new static readonly string ussClassName = "unity-slider";
        public new static readonly string labelUssClassName = ussClassName + "__label";
        public new static readonly string inputUssClassName = ussClassName + "__input";

        internal const float kDefaultHighValue = 10f;

        public Slider() : this(null, 0f, kDefaultHighValue) { }

        public Slider(float start, float end, SliderDirection direction = SliderDirection.Horizontal, float pageSize = 0f)
            : this(null, start, end, direction, pageSize) { }

        public Slider(string label, float start = 0f, float end = kDefaultHighValue, SliderDirection direction = SliderDirection.Horizontal, float pageSize = 0f)
            : base(label, start, end, direction, pageSize)
        {
            AddToClassList(ussClassName);
            labelElement.AddToClassList(labelUssClassName);
            visualInput.AddToClassList(inputUssClassName);
        }

        internal override float SliderLerpUnclamped(float a, float b, float interpolant) => a + (b - a) * interpolant;

        internal override float SliderNormalizeValue(float currentValue, float lowerValue, float higherValue)
        {
            float range = higherValue - lowerValue;
            return Math.Abs(range) < float.Epsilon ? 1f : (currentValue - lowerValue) / range;
        }

        internal override float SliderRange() => Math.Abs(highValue - lowValue);

        /// <summary>
        /// Unity scales the move by a drag sensitivity; this stub moves by delta.x times the speed
        /// factor times a hundredth of the range. For example, range 10, delta.x 5 and Fast give
        /// startValue + 2.
        /// </summary>
        public override void ApplyInputDeviceDelta(Vector3 delta, DeltaSpeed speed, float startValue)
        {
            float factor = speed == DeltaSpeed.Fast ? 4f : speed == DeltaSpeed.Slow ? 0.25f : 1f;
            value = startValue + delta.x * factor * SliderRange() / 100f;
        }

        [Serializable]
        public new class UxmlSerializedData : BaseField<float>.UxmlSerializedData
        {
            public override object CreateInstance() => new Slider();
        }
    }
}
