// Stand-in for Unity's UnityEngine.UIElements.TextValueField (UI Toolkit): a text input for a value parsed from and formatted to text.
namespace UnityEngine.UIElements
{
    public abstract class TextValueField<TValueType> : TextInputBaseField<TValueType>, IValueField<TValueType>
    {
        protected TextValueField(int maxLength, TextValueInput textValueInput) : this(null, maxLength, textValueInput) { }

        protected TextValueField(string label, int maxLength, TextValueInput textValueInput) : base(label, maxLength, '\0', textValueInput)
        {
            textValueInput.ownerField = this;
        }

        /// <summary>
        /// Here this value is separate from the input's formatString. In Unity, the field passes
        /// formatString on to its text input, which uses it to turn values into text.
        /// </summary>
        public string formatString { get; set; }

        public abstract void ApplyInputDeviceDelta(Vector3 delta, DeltaSpeed speed, TValueType startValue);

        public void StartDragging() { }

        public void StopDragging() { }

        public override void SetValueWithoutNotify(TValueType newValue)
        {
            base.SetValueWithoutNotify(newValue);
        }

        protected abstract class TextValueInput : TextInputBase
        {
            internal TextValueField<TValueType> ownerField { get; set; }

            protected abstract string allowedCharacters { get; }

            public string formatString { get; set; }

            public abstract void ApplyInputDeviceDelta(Vector3 delta, DeltaSpeed speed, TValueType startValue);

            public virtual void StartDragging() { }

            public virtual void StopDragging() { }

            protected abstract string ValueToString(TValueType value);

            protected override TValueType StringToValue(string str) => base.StringToValue(str);

            internal bool AcceptsCharacter(char c) => allowedCharacters == null || allowedCharacters.IndexOf(c) >= 0;
        }
    }
}
