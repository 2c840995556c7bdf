/*
 * Builds a message popup with a localized content label in the body and an ok/cancel footer. The
 * constructor creates the label, sets the footer button captions to the shared Ok and Cancel
 * strings, and adds the label to the body. The UXML ContextText attribute then forwards its string
 * to that label.
 */
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Builder.Elements.CompoundComponents.Footer;
using _Absorber.AppUI.Builder.Elements.CompoundComponents.Header;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Components.Feedbacks.Label;
using _Absorber.AppUI.Utility.Element;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Popup
{
    /// <summary>
    ///     A popup menu element for displaying alert and confirmation messages.
    ///     Contains a header, a content text, and an OkCancelButtonGroupElement with ok and cancel buttons.
    /// </summary>
    [UxmlElement]
    public partial class MessagePopupElement :
        GenericPopupMenu<GenericHeader, OkCancelButtonGroupElement>
    {
        public LocalizedLabel ContentLabel { get; private set; }

        /// <summary>
        /// The property is private but still exposed as a UXML attribute. Its setter needs
        /// ContentLabel, which the constructor creates before any attribute value is applied.
        /// </summary>
        [UxmlAttribute]
        private LocalizedString ContextText
        {
            get => _contentText;
            set
            {
                _contentText = value;
                ContentLabel.LocalizedText = value;
            }
        }

        private LocalizedString _contentText = new();

        public MessagePopupElement()
        {
            this.AddClass(Style_Message.MessageRoot);

            // The label is built as a StyledLabelH4 but stored as a LocalizedLabel, so the
            // forwarded LocalizedText reaches it through that type.
            ContentLabel = new StyledLabelH4()
                .SetName("content-text")
                .AddClass(
                    Style_Message.Label);
            // Footer is already built by the base constructor, which runs before this body, so its
            // buttons can be captioned here.
            Footer.OkButton.LocalizedText = Locale_Buttons.Ok;
            Footer.CancelButton.LocalizedText = Locale_Buttons.Cancel;

            Body.Add(ContentLabel);
        }
    }
}
