/*
 * A text element whose text property is driven by a LocalizedString binding. Assigning
 * LocalizedText replaces that binding.
 */
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Locale
{
    [UxmlElement]
    [AbsLog]
    public partial class LocalizedLabel : TextElement, ILocalizedStringVisualElement
    {
        private LocalizedString _localizedText;
            
        [UxmlAttribute]
        public LocalizedString LocalizedText
        {
            get => _localizedText;
            set
            {
                _localizedText = value;
                SetBinding("text", value);
            }
        }
        
        public LocalizedLabel()
        {
           // This parameterless constructor stores an empty LocalizedString without binding it. A
           // binding exists only after LocalizedText is assigned.
           _localizedText = new LocalizedString();
            
        }

        public LocalizedLabel(LocalizedString localizedText)
        {
            _localizedText = null;
            // Assigning through the property instead of the field is what creates the text
            // binding.
            LocalizedText = localizedText;
        }
    }
}
