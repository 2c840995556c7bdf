using UnityEngine.Localization;

namespace _Absorber.Core.Popup.Abstract
{
    /// <summary>
    /// A notification: a short message shown in the notification list rather than as a dialog.
    /// </summary>
    public interface IPopupNotification : IPopupData
    {
        string Content { get; set; }
        LocalizedString LocalizedContent { get; set; }
    }
}
