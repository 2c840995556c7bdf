// Stand-in for Unity's UnityEngine.UIElements.Toggle (UI Toolkit): a checkbox field.
namespace UnityEngine.UIElements
{
    public class Toggle : BaseBoolField
    {
        public new static readonly string ussClassName = "unity-toggle";
        public new static readonly string labelUssClassName = ussClassName + "__label";
        public new static readonly string inputUssClassName = ussClassName + "__input";
        public static readonly string noTextVariantUssClassName = ussClassName + "--no-text";
        public static readonly string checkmarkUssClassName = ussClassName + "__checkmark";
        public static readonly string textUssClassName = ussClassName + "__text";
        public static readonly string mixedValuesUssClassName = ussClassName + "__mixed-values";

        public Toggle() : this(null) { }

        public Toggle(string label) : base(label)
        {
            AddToClassList(ussClassName);
            // Unlike Unity's Toggle, this stub does not add inputUssClassName to visualInput.
            labelElement.AddToClassList(labelUssClassName);
            m_CheckMark.AddToClassList(checkmarkUssClassName);
        }

        [System.Serializable]
        public new class UxmlSerializedData : BaseField<bool>.UxmlSerializedData
        {
            public override object CreateInstance() => new Toggle();
        }
    }
}
