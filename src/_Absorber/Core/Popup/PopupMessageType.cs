/*
 * Serializable popup message kinds; None is zero and the default.
 */
using System;

namespace _Absorber.Core.Popup
{
    [Serializable]
    public enum PopupMessageType
    {
        None,
        Info,
        Warning,
        Error
    }
}
