/*
 * Provides a float input whose label is bound to a LocalizedString and whose input part carries
 * the app's field, control and text style classes. The constructor locates the input and its inner
 * text element by built-in USS class names. The setter reapplies the label style after each new
 * binding.
 */
using _Absorber.AppUI.Utility.Element;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Locale
{
    /// <summary>
    ///     A FloatField VisualElement that manages a label using a LocalizedString.
    /// </summary>
    [UxmlElement]
    public partial class LocalizedFloatField : FloatField, ILocalizedStringVisualElement
    {
        /// <summary>
        /// Unlike the other localized elements, this backing field starts as null until the UXML
        /// attribute or code assigns it.
        /// </summary>
        private LocalizedString _localizedText;

        [UxmlAttribute]
        public LocalizedString LocalizedText
        {
            get => _localizedText;
            set
            {
                _localizedText = value;
                SetBinding(nameof(label), value);
                labelElement.ApplyFieldLabelStyle();
            }
        }

        public LocalizedFloatField()
        {
            this.AddClass(Style_Field.FieldRoot);
            var fieldInput = this.Q(className: FloatField.inputUssClassName)
                .ApplyPseudoRtlSupport()
                .AddClass(Style_Field.Control)
                .AddClass(Style_Control.ControlRoot)
                .AddClass(Style_Text.TextControlRoot);

            fieldInput
                .Q(className: TextElement.ussClassName)
                .AddClass(Style_Text.Content)
                .AddClass(Style_Label.LabelRoot)
                .AddClass(Style_Label.Plain);
        }
    }
}
