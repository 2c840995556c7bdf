/*
 * A TextField whose label is bound to a LocalizedString and whose input container is restyled as a
 * project control. The constructor stores that container in ControlElement so other code can style
 * it further.
 */
using _Absorber.AppUI.Utility.Element;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Locale
{
    [UxmlElement, UsedImplicitly]
    public partial class LocalizedTextField : TextField, ILocalizedStringVisualElement
    {
        [UxmlAttribute, UsedImplicitly]
        public LocalizedString LocalizedText
        {
            get => _localizedString;
            set
            {
                _localizedString = value;
                this.SetBinding("label", _localizedString);
                labelElement.ApplyFieldLabelStyle();
            }

        }
        public VisualElement ControlElement;
        
        /// <summary>
        /// This starts as an empty LocalizedString, so reads made before any assignment return a
        /// non-null value.
        /// </summary>
        private LocalizedString _localizedString = new();

        public LocalizedTextField()
        {
            this.AddClass(Style_Field.FieldRoot);
            
            // The query finds the built-in input container by its USS class, and pseudo-RTL
            // support is applied to it before the style classes are added.
            var field = this.Q(className: inputUssClassName).ApplyPseudoRtlSupport();
            ControlElement = field.AddClass(Style_Field.Control,  Style_Control.ControlRoot, Style_Text.TextControlRoot);
            var label =ControlElement.Q(className: TextElement.ussClassName).AddClass(Style_Text.Content, Style_Label.LabelRoot, Style_Label.Plain);
        }
    }
}
