// Stand-in for Unity's UnityEngine.UIElements.SliderInt (UI Toolkit): an integer slider.
using System;

namespace UnityEngine.UIElements
{
    public class SliderInt : BaseSlider<int>
    {
        public new static readonly string ussClassName = "unity-slider-int";
        public new static readonly string labelUssClassName = ussClassName + "__label";
        public new static readonly string inputUssClassName = ussClassName + "__input";

        public SliderInt() : this(null, 0, 10) { }

        public SliderInt(int start, int end, SliderDirection direction = SliderDirection.Horizontal, float pageSize = 0f)
            : this(null, start, end, direction, pageSize) { }

        public SliderInt(string label, int start = 0, int end = 10, SliderDirection direction = SliderDirection.Horizontal, float pageSize = 0f)
            : base(label, start, end, direction, pageSize)
        {
            AddToClassList(ussClassName);
            labelElement.AddToClassList(labelUssClassName);
            visualInput.AddToClassList(inputUssClassName);
        }

        internal override int SliderLerpUnclamped(int a, int b, float interpolant) => (int)Math.Round(a + (b - a) * (double)interpolant);

        internal override float SliderNormalizeValue(int currentValue, int lowerValue, int higherValue)
        {
            int range = higherValue - lowerValue;
            return range == 0 ? 1f : (currentValue - lowerValue) / (float)range;
        }

        internal override int SliderRange() => Math.Abs(highValue - lowValue);

        public override void ApplyInputDeviceDelta(Vector3 delta, DeltaSpeed speed, int startValue)
        {
            float factor = speed == DeltaSpeed.Fast ? 4f : speed == DeltaSpeed.Slow ? 0.25f : 1f;
            value = startValue + (int)Math.Round(delta.x * factor);
        }
    }
}
