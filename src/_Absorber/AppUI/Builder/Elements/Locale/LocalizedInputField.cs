/*
 * A TextField whose label and placeholder come from LocalizedStrings through UI Toolkit data
 * binding, so the shown text follows the active locale. The constructor restyles the built-in
 * input container and its inner text element with the project's field, control and text classes.
 * The localized properties only store the string and set a binding.
 */
using _Absorber.AppUI.Utility.Element;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Locale
{
    [UxmlElement]
    public partial class LocalizedInputField : TextField, ILocalizedStringVisualElement
    {
        private bool _inlineTitle;
        private LocalizedString _localizedLabel;
        private LocalizedString _localizedPlaceholder;

        [UxmlAttribute, Tooltip("Sets the label position. On - Row. Off - Column.")]
        public bool InlineTitle
        {
            get => _inlineTitle;
            set => _inlineTitle = value;
        }

        [UxmlAttribute, Tooltip("The Label's localized title")]
        public LocalizedString LocalizedText
        {
            get => _localizedLabel;
            set
            {
                _localizedLabel = value;
                // Binding to the built-in label property lets the Localization package rewrite the
                // label each time the locale changes, rather than writing the text once.
                this.SetBinding("label", value);
            }
        }
        [UxmlAttribute, Tooltip("The Placeholder's localized title")]
        public LocalizedString LocalizedPlaceholder
        {
            get => _localizedPlaceholder;
            set
            {
                _localizedPlaceholder = value;
                this.SetBinding("placeholderText", value);
                labelElement.ApplyFieldLabelStyle();

            }
        }
        
        public LocalizedInputField ()
        {
            this.AddClass(Style_Field.FieldRoot);
            
           var inputField = this.Q(className: inputUssClassName).ApplyPseudoRtlSupport().AddClass(Style_Field.Control,  Style_Control.ControlRoot, Style_Text.TextControlRoot);
           // The text element inside the input gets the plain label classes, so typed text is
           // styled like other plain labels.
           inputField.Q(className: TextElement.ussClassName).AddClass(Style_Text.Content, Style_Label.LabelRoot, Style_Label.Plain);
        }
    }
}
