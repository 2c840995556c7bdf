/*
 * Popup with a settable localized custom title.
 */
using UnityEngine.Localization.Metadata;

namespace _Absorber.Core.Popup.Abstract
{
    public interface ILocalizedPopup
    {
        UnityEngine.Localization.LocalizedString LocalizedCustomTitle { get; set; }
    }
}
