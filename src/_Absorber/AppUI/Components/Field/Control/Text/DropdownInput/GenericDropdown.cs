/*
 * A PopupField for any value type, styled with the app's field, control, text and dropdown
 * classes. Its label is bound to a LocalizedString, and one Formatter supplies the text for both
 * list items and the selected value.
 */
using System;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Utility.Element;
using UnityEngine.Localization;
using UnityEngine.UIElements;
using static Style_Label;
using static Style_DropdownInput;

namespace _Absorber.AppUI.Components.Field.Control.Text.DropdownInput
{
    public class GenericDropdown<TValue> : PopupField<TValue>, ILocalizedStringVisualElement
    {
        public VisualElement ControlElement;

        
        private LocalizedString _localizedString = new LocalizedString();

        [UxmlAttribute]
        [JetBrains.Annotations.UsedImplicitly]
        public LocalizedString LocalizedText
        {
            get => _localizedString;
            set
            {
                _localizedString = value;

                // A binding rather than a one-time string, so the label follows the localized
                // string. The label style is applied again after each assignment.
                this.SetBinding("label", _localizedString);
                labelElement.ApplyFieldLabelStyle();
            }
        }
        
        public Func<TValue, string> Formatter
        {
            set
            {
                // The same function drives the list and the closed field, so both always show
                // identical text for a value.
                formatListItemCallback = value;
                formatSelectedValueCallback = value;
            }
        }
        
        public GenericDropdown()
        {
            this.AddClass(Style_Field.FieldRoot);
                
            // Finds the input part, text part and arrow that the PopupField base built, and tags
            // each with the app's style classes.
            ControlElement = this.Q(className: inputUssClassName).AddClass(Style_Field.Control, Style_Control.ControlRoot, Style_Text.TextControlRoot, Style_DropdownInput.DropdownControlRoot);

            ControlElement.Q(className: TextElement.ussClassName).AddClass(Style_Text.Content, Style_Label.LabelRoot, Style_Label.Plain);
            ControlElement.Q(className: arrowUssClassName).AddClass(Style_DropdownInput.Arrow);
        }
    }
}
