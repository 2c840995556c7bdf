/*
 * Extends PopupHeader with a second localized label for a subtitle, appended after the icon, title
 * and close button; SubtitleText forwards its value to that label.
 */
using _Absorber.AppUI.Builder.Elements.Locale;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.CompoundComponents.Header
{
    [UxmlElement]
    public partial class PopupSubtitleHeader : PopupHeader
    {
        [UxmlAttribute]
        public LocalizedString SubtitleText
        {
            get => _subtitleText;
            set
            {
                _subtitleText = value;
                _subtitleLabel.LocalizedText = value;
            }
        }
        private LocalizedString _subtitleText = new();
        
        private readonly LocalizedLabel _subtitleLabel = new();
        
        public PopupSubtitleHeader() => Add(_subtitleLabel);

    }
}
