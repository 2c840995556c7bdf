/*
 * Builds a header row of icon, title label and close button, styles each part, and re-raises the
 * button's click as OnCloseButtonClicked. The icon carries one style class at a time: SetPopupType
 * removes the class it applied last and adds the one PopupIcon maps from the message type,
 * starting at Info. The title's localized text is kept in a field and pushed to the label whenever
 * it is set.
 */
using System;
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Components.Feedbacks.Label;
using _Absorber.AppUI.Utility.Element;
using _Absorber.Core.Popup;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.CompoundComponents.Header
{
    [UxmlElement]
    public partial class GenericHeader : VisualElement, ILocalizedStringVisualElement
    {
        /// <summary>
        /// Class currently applied to Icon by SetPopupType; it is null only before the
        /// constructor's first call, so that call has nothing to remove.
        /// </summary>
        private StyleEntry _iconType;
        public readonly VisualElement Icon;
        public readonly LocalizedLabel Label;
        protected readonly CloseButtonElement CloseButton;
        
        [UxmlAttribute, UsedImplicitly]
        public LocalizedString LocalizedText
        {
            get => _localizedText;
            set
            {
                _localizedText = value;
                Label.LocalizedText = value;
            }
        }
        /// <summary>
        /// The constructor hands this same instance to the label, so header and label start out
        /// sharing one empty LocalizedString.
        /// </summary>
        private LocalizedString _localizedText = new();
        public event Action OnCloseButtonClicked;

        public GenericHeader()
        {
            this.AddClass(Style_Headers.HeaderRoot, Style_Generic.GenericHeaderRoot);
            Icon = new VisualElement();
            Label = new StyledLabelH3();
            CloseButton = new CloseButtonElement();
            Icon.SetName("image");
            // Fallback text, set before the localized string is assigned to the label.
            Label.SetName("label").text = "Placeholder";
            CloseButton.SetName("close-button");
            this.AddChildren(Icon,Label,CloseButton);
            Label.LocalizedText = _localizedText;
            CloseButton.clicked += CloseButtonClicked;
            Icon.AddClass(Style_Generic.Icon, Style_Icon.IconRoot);
            Label.AddClass(Style_Generic.Title);
            CloseButton.AddClass(Style_Generic.Close);
            SetPopupType(PopupMessageType.Info);
        }
        
        private void CloseButtonClicked() => OnCloseButtonClicked?.Invoke();

        public void SetPopupType(PopupMessageType popupType)
        {
            if(_iconType != null) Icon.RemoveClass(_iconType);
            _iconType = PopupIcon(popupType);
            if(_iconType != null) Icon.AddClass(_iconType);
        }
        
        /// <summary>
        /// Maps a message type to the icon style class; None gives an empty style rather than no
        /// class, and any value outside the four named cases throws ArgumentOutOfRangeException.
        /// </summary>
        public static StyleEntry PopupIcon(PopupMessageType popupType) => popupType switch
        {
            PopupMessageType.Info => Sprite_Feedback.FeedbackInfo,
            PopupMessageType.Warning => Sprite_Feedback.FeedbackWarning,
            PopupMessageType.Error => Sprite_Feedback.FeedbackError,
            PopupMessageType.None => Style_Generic.Empty,
            _ => throw new ArgumentOutOfRangeException(nameof(popupType), popupType, null)
        };
    }
}
