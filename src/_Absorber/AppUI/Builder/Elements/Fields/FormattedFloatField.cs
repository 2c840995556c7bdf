/*
 * Float field whose parsing and formatting can be delegated to an ITypeFieldFormatter, falling
 * back to the base float conversion when no formatter is set.
 */
using System;
using _Absorber.AppUI.Builder.Elements.Locale;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Fields
{
    using _Absorber.AppUI.Builder.Elements.Fields.Abstract;

    [UxmlElement]
    public class FormattedFloatField : LocalizedFloatField
    {
        private ITypeFieldFormatter<float> _formatter;
        
        public FormattedFloatField()
        {
        }

        public FormattedFloatField(ITypeFieldFormatter<float> formatter) : this()
        {
            _formatter = formatter;

            // Shows the formatted zero straight away, for example "0 m" with the meter formatter.
            text = _formatter.ValueToString(0); //Refresh the value
        }

        public void SetFormatter(ITypeFieldFormatter<float> formatter)
        {
            // The current text is not reformatted; the new formatter applies from the next
            // conversion.
            _formatter = formatter;
        }

        protected override float StringToValue(string str) => _formatter?.StringToValue(str) ?? base.StringToValue(str);

        protected override string ValueToString(float v) => _formatter?.ValueToString(v) ?? base.ValueToString(v);

        [Serializable]
        public new class UxmlSerializedData : LocalizedFloatField.UxmlSerializedData
        {
            /// <summary>
            /// UXML creates the field without a formatter, so it behaves as a plain float field
            /// until SetFormatter is called.
            /// </summary>
            public override object CreateInstance() => new FormattedFloatField();
        }
    }
}
