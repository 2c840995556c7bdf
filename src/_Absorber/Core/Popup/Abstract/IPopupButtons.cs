using System;

namespace _Absorber.Core.Popup.Abstract
{
    /// <summary>
    /// OK and Cancel buttons of a popup: their callbacks and labels. A button is shown when it has
    /// a callback or a label; DismissButton turns Cancel into a plain dismiss.
    /// </summary>
    public interface IPopupButtons : ILocalizedPopupButtonLabels
    {
        Action OnOk { get; set; }
        Action OnCancel { get; set; }

        string OkButtonLabel { get; set; }
        string CancelButtonLabel { get; set; }

        bool DismissButton { get; set; }
    }
}
