// Stand-in for Unity's UnityEngine.InputSystem.InputControl<TValue> (Input System): a control holding a value of type TValue.
namespace UnityEngine.InputSystem
{
    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        private TValue m_Value;
        private TValue m_PreviousValue;

        protected InputControl(string name) : base(name) { }

        public TValue value => m_Value;

        public TValue ReadValue() => m_Value;

        public TValue ReadValueFromPreviousFrame() => m_PreviousValue;

        public override object ReadValueAsObject() => m_Value;

        internal void SetValue(TValue newValue)
        {
            // The previous value is the one before the last SetValue, even within the same frame,
            // whereas Unity keeps the state of the prior frame.
            m_PreviousValue = m_Value;
            m_Value = newValue;
            lastChangeFrame = Time.frameCount;
        }

        internal override void SetValueFromObject(object value) => SetValue(InputAction.Convert<TValue>(value));
    }
}
