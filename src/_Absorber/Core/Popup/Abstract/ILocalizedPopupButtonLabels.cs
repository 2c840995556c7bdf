/*
 * Popup whose OK and Cancel button labels are settable localized strings.
 */
namespace _Absorber.Core.Popup.Abstract
{
    public interface ILocalizedPopupButtonLabels
    {
        UnityEngine.Localization.LocalizedString LocalizedOkButtonLabel { get; set; }
        UnityEngine.Localization.LocalizedString LocalizedCancelButtonLabel { get; set; }
    }
}
