// Stand-in for Unity's UnityEngine.UIElements.FloatField (UI Toolkit): a text input for a float.
using System.Globalization;

namespace UnityEngine.UIElements
{
    public class FloatField : TextValueField<float>
    {
        public new static readonly string ussClassName = "unity-float-field";
        public new static readonly string labelUssClassName = ussClassName + "__label";
        public new static readonly string inputUssClassName = ussClassName + "__input";

        public FloatField() : this(null) { }

        public FloatField(int maxLength) : this(null, maxLength) { }

        public FloatField(string label, int maxLength = 1000) : base(label, maxLength, new FloatInput())
        {
            AddToClassList(ussClassName);
            labelElement.AddToClassList(labelUssClassName);
            visualInput.AddToClassList(inputUssClassName);
            SetValueWithoutNotify(0f);
        }

        protected override string ValueToString(float v) => v.ToString(formatString ?? "g7", CultureInfo.InvariantCulture.NumberFormat);

        /// <summary>
        /// Parses only a plain number and otherwise keeps the current value; Unity's FloatField
        /// also evaluates math expressions such as 2*3.
        /// </summary>
        protected override float StringToValue(string str)
        {
            return float.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : rawValue;
        }

        public override void ApplyInputDeviceDelta(Vector3 delta, DeltaSpeed speed, float startValue)
        {
            // Uses a fixed step of 0.03 per unit of drag; Unity scales the drag sensitivity with
            // the start value.
            float factor = speed == DeltaSpeed.Fast ? 4f : speed == DeltaSpeed.Slow ? 0.25f : 1f;
            value = startValue + delta.x * factor * 0.03f;
        }

        private class FloatInput : TextValueInput
        {
            protected override string allowedCharacters => "inftynaeINFTYNAE0123456789.,-*/+%^()cosqrludxvRL=pP#";

            public override void ApplyInputDeviceDelta(Vector3 delta, DeltaSpeed speed, float startValue)
            {
                ownerField?.ApplyInputDeviceDelta(delta, speed, startValue);
            }

            protected override string ValueToString(float value) => value.ToString("g7", CultureInfo.InvariantCulture);
        }

        [System.Serializable]
        public new class UxmlSerializedData : BaseField<float>.UxmlSerializedData
        {
            public override object CreateInstance() => new FloatField();
        }
    }
}
