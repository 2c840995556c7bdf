/*
 * Popup base whose footer is an OK/Cancel button group, with the two buttons labelled by the
 * shared localized Ok and Cancel strings.
 */
using _Absorber.AppUI.Builder.Elements.CompoundComponents.Footer;
using _Absorber.AppUI.Builder.Elements.CompoundComponents.Header;
using UnityEngine.Localization;

namespace _Absorber.AppUI.Builder.Elements.CompoundComponents
{
    public abstract class GenericOkCancelPopupMenu<T> : GenericPopupMenu<T, OkCancelButtonGroupElement>
        where T : GenericHeader, new()
    {
        /// <summary>
        /// Passes null, which leaves the header text unset.
        /// </summary>
        protected GenericOkCancelPopupMenu() : this(null) { }
        protected GenericOkCancelPopupMenu(LocalizedString headerName) : base(headerName)
        {
            Footer.OkButtonLocalizedText     = Locale_Buttons.Ok;
            Footer.CancelButtonLocalizedText = Locale_Buttons.Cancel;
        }
    }
}
