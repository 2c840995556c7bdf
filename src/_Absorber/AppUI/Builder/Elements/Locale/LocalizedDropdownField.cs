/*
 * Builds a string drop-down whose label is bound to a LocalizedString and whose inner parts carry
 * the app's field, control, text and dropdown style classes. The constructor finds the input, its
 * text element and its arrow by their built-in USS class names and tags each one. The choices
 * override selects the first entry when a non-empty list arrives while nothing is selected.
 */
using System.Collections.Generic;
using _Absorber.AppUI.Utility.Element;
using JetBrains.Annotations;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Locale
{
    /// <summary>
    ///     A drop-down element that contains a label and binds to a LocalizedString to manage the Label text.
    /// </summary>
    [UsedImplicitly]
    [UxmlElement]
    public partial class LocalizedDropdownField : DropdownField
    {
        [UxmlAttribute]
        [UsedImplicitly]
        public LocalizedString LocalizedText
        {
            get => _localizedString;
            set
            {
                _localizedString = value;
                SetBinding(nameof(label), _localizedString);
                // labelElement comes from the base field. Its style is applied here, after
                // binding, so it is applied each time the text is assigned.
                labelElement.ApplyFieldLabelStyle();
            }
        }

        public override List<string> choices
        {
            get => base.choices;
            set
            {
                base.choices = value;
                // Example: with no selection (index -1), assigning ["A","B"] sets index 0 so "A"
                // shows. If an item is already selected, or the new list is empty, the index is
                // left as it was.
                if (index == -1 && value.Count > 0)
                    index = 0;
            }
        }

        private LocalizedString _localizedString = new();

        public LocalizedDropdownField() : base("Label")
        {
            this.AddClass(Style_Field.FieldRoot);

            // The text element and the arrow are searched inside this input element, not across
            // the whole field.
            var fieldInput = this.Q(className: PopupField<string>.inputUssClassName)
                .AddClass(Style_Field.Control)
                .AddClass(Style_Control.ControlRoot)
                .AddClass(Style_Text.TextControlRoot)
                .AddClass(Style_DropdownInput.DropdownControlRoot);

            fieldInput
                .Q(className: TextElement.ussClassName)
                .AddClass(Style_Text.Content)
                .AddClass(Style_Label.LabelRoot)
                .AddClass(Style_Label.Plain);

            fieldInput.Q(className: BasePopupField<string, string>.arrowUssClassName)
                .AddClass(Style_DropdownInput.Arrow);
        }
    }
}
