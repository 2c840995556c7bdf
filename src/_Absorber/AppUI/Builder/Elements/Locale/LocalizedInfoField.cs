/*
 * Shows a read-only pair of a localized label and a localized value. A heading-styled label sits
 * next to a box that looks like a text control and holds a plain-styled value label. Both
 * LocalizedString properties forward directly to those two inner labels.
 */
using _Absorber.AppUI.Utility.Element;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Locale
{
    [UxmlElement]
    public partial class LocalizedInfoField : VisualElement
    {
        private readonly Components.Feedbacks.Label.StyledLabelH4 _labelElement;
        private readonly Components.Feedbacks.Label.StyledLabelPlain _valueElement;

        /// <summary>
        /// The getter and setter pass through to the heading label. The readonly fields are
        /// assigned in the constructor, so this property works as soon as construction ends.
        /// </summary>
        [UxmlAttribute, Tooltip("The Field's localized label")]
        public LocalizedString LocalizedLabel
        {
            get => _labelElement.LocalizedText;
            set => _labelElement.LocalizedText = value;
        }
        
        [UxmlAttribute, Tooltip("The Field's localized value")]
        public LocalizedString LocalizedValue
        {
            get => _valueElement.LocalizedText;
            set => _valueElement.LocalizedText = value;
        }
        public LocalizedInfoField ()
        {
            this.AddClass(Style_Field.FieldRoot);
            
            _labelElement = new Components.Feedbacks.Label.StyledLabelH4().AddClass(Style_Field.Label);
           // The container gets the field-control, control-root, text-control and read-only
           // classes, so it looks like an input that cannot be edited. The value inside it is only
           // a plain label.
           var valueDisplayRoot = new VisualElement().AddClass(Style_Field.Control, Style_Control.ControlRoot, Style_Text.TextControlRoot, Style_Text.Readonly);
               _valueElement = new Components.Feedbacks.Label.StyledLabelPlain().AddClass(Style_Text.Content);
           
           valueDisplayRoot.AddChildren(_valueElement);
           // The label is added first and the value box second, which fixes their order in the
           // layout.
           this.AddChildren(_labelElement, valueDisplayRoot);
        }
        
    }
}
