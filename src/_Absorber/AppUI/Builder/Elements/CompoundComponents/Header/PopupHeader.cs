/*
 * Adds a localized title label and a close button after the icon that PopupIconHeader creates, and
 * raises CloseClicked when the button is clicked.
 */
using System;
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Utility.Element;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.CompoundComponents.Header
{
    [UxmlElement]
    public partial class PopupHeader : PopupIconHeader, ILocalizedStringVisualElement
    {
        [UxmlAttribute]
        public LocalizedString LocalizedText
        {
            get => _localizedText;
            set
            {
                _localizedText = value;
                _localizedLabel.LocalizedText = value;
            }
        }
        /// <summary>
        /// Separate from the label's own string: until LocalizedText is set, the getter returns
        /// this empty instance, which the label never receives.
        /// </summary>
        private LocalizedString _localizedText = new();
        public event Action CloseClicked;
        
        private readonly LocalizedLabel _localizedLabel = new();
        private readonly CloseButtonElement _closeButton = new();
        
        public PopupHeader()
        {
            this.AddChildren(_localizedLabel,_closeButton);
            _closeButton.clicked += CloseButtonClicked;
        }
        
        protected void CloseButtonClicked() => CloseClicked?.Invoke();
    }
}
