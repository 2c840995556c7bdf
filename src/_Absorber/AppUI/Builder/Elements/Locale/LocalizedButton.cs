/*
 * Provides a button whose caption is bound to a LocalizedString and whose visual variant comes
 * from a single style entry. The constructor adds the button and label root classes and creates
 * the style entry holder. SetButtonType then sets one variant entry on top of those classes and
 * returns the button, so calls can be chained.
 */
using System;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;
using JetBrains.Annotations;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Locale
{
    /// <summary>
    ///     A button VisualElement that binds to a LocalizedString to manage the Text property.
    /// </summary>
    [UxmlElement]
    public partial class LocalizedButton : Button, ILocalizedStringVisualElement
    {
        [UxmlAttribute]
        [UsedImplicitly]
        public LocalizedString LocalizedText
        {
            get => _localizedLabel;
            set
            {
                _localizedLabel = value;
                // The binding targets text rather than a label, so the button caption itself
                // follows the localized value.
                SetBinding(nameof(text), _localizedLabel);
            }
        }

        private LocalizedString _localizedLabel = new();
        private readonly StyleEntryProperty _buttonType;

        public LocalizedButton()
        {
            this.AddClass(Style_Button.ButtonRoot).AddClass(Style_Label.LabelRoot);

            // The holder is created after the root classes are added; SetButtonType is the only
            // code here that writes its StyleEntry.
            _buttonType = new StyleEntryProperty(this);
        }

        public LocalizedButton SetButtonType(LocalizedButtonType type)
        {
            // Generic assigns a null entry instead of a variant style. Any value outside the three
            // enum members, such as (LocalizedButtonType)99, throws ArgumentOutOfRangeException.
            _buttonType.StyleEntry = type switch
            {
                LocalizedButtonType.Confirm => Style_Button.Confirm,
                LocalizedButtonType.Cancel => Style_Button.Cancel,
                LocalizedButtonType.Generic => null,
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
            };

            return this;
        }
    }
}
