using UnityEngine.Localization;

namespace _Absorber.Core.Popup.Abstract
{
    /// <summary>
    /// A popup that shows a text message.
    /// </summary>
    public interface IPopupMessage : IPopupData
    {
        string Content { get; set; }
        LocalizedString LocalizedContent { get; set; }
    }
}
