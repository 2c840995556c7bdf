// Stand-in for Unity's UnityEngine.UIElements.TextField (UI Toolkit): a labelled single- or multi-line text input.
namespace UnityEngine.UIElements
{
    public class TextField : TextInputBaseField<string>
    {
        public new static readonly string ussClassName = "unity-text-field";
        public new static readonly string labelUssClassName = ussClassName + "__label";
        public new static readonly string inputUssClassName = ussClassName + "__input";

        public TextField() : this(null) { }

        public TextField(int maxLength, bool multiline, bool isPasswordField, char maskChar) : this(null, maxLength, multiline, isPasswordField, maskChar) { }

        public TextField(string label) : this(label, -1, false, false, '*') { }

        public TextField(string label, int maxLength, bool multiline, bool isPasswordField, char maskChar)
            : base(label, maxLength, maskChar, new TextInput())
        {
            AddToClassList(ussClassName);
            labelElement.AddToClassList(labelUssClassName);
            visualInput.AddToClassList(inputUssClassName);
            pickingMode = PickingMode.Ignore;
            SetValueWithoutNotify(string.Empty);
            this.multiline = multiline;
            this.isPasswordField = isPasswordField;
        }

        public bool multiline
        {
            get => textInputBase.multiline;
            set
            {
                textInputBase.multiline = value;
                visualInput.EnableInClassList(multilineInputUssClassName, value);
                visualInput.EnableInClassList(singleLineInputUssClassName, !value);
            }
        }

        public override void SetValueWithoutNotify(string newValue)
        {
            base.SetValueWithoutNotify(newValue ?? string.Empty);
        }

        protected override string StringToValue(string str) => str;

        protected override string ValueToString(string value) => value;

        private class TextInput : TextInputBase
        {
        }

        [System.Serializable]
        public new class UxmlSerializedData : BaseField<string>.UxmlSerializedData
        {
            public override object CreateInstance() => new TextField();
        }
    }
}
