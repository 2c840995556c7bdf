using System;
using UnityEngine.Localization;

namespace _Absorber.Core.Popup.Abstract
{
    /// <summary>
    /// A popup that asks for a line of text: Result gets the text once Validate accepts it.
    /// </summary>
    public interface IPopupInput : IPopupData
    {
        string InputHint { get; set; }
        string InitialText { get; set; }
        LocalizedString LocalizedInputHint { get; set; }
        Action<string> Result { get; set; }
        Func<string, bool> Validate { get; set; }
    }
}
