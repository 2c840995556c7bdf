/*
 * A footer that holds a confirm button and a cancel button, both localized and inserted in that
 * order through the base footer's InsertButton. Their texts can be set from UXML, and each setter
 * stores the string and passes it straight to its button.
 */
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Components.Popup.Footers.ActionsFooter;
using _Absorber.AppUI.Utility.Element;
using JetBrains.Annotations;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.CompoundComponents.Footer
{
    [UxmlElement]
    [UsedImplicitly]
    public partial class OkCancelButtonGroupElement : DynamicButtonsFooter
    {
        public readonly LocalizedButton OkButton;
        public readonly LocalizedButton CancelButton;
        
        public OkCancelButtonGroupElement() 
        {
            // The buttons are created in the constructor so that the readonly fields already exist
            // when UXML attributes assign the texts.
            OkButton = InsertButton("OkButton", LocalizedButtonType.Confirm);
            CancelButton = InsertButton("CancelButton", LocalizedButtonType.Cancel);
            
            this.AddClass(Style_Confirmation.ConfirmationFooter);
        }
        
        [UxmlAttribute] 
        public LocalizedString OkButtonLocalizedText 
        {
            get => _okButtonLocalizedText;
            set
            {
                _okButtonLocalizedText = value;
                // The button already exists here because the constructor created it.
                OkButton.LocalizedText = value;
            }
        }
        private LocalizedString _okButtonLocalizedText = new LocalizedString();
        
        
        [UxmlAttribute] 
        public LocalizedString CancelButtonLocalizedText 
        {
            get => _cancelButtonLocalizedText;
            set
            {
                _cancelButtonLocalizedText = value;
                CancelButton.LocalizedText = value;
            }
        }
        private LocalizedString _cancelButtonLocalizedText = new LocalizedString();
    }
}
