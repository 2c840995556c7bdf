/*
 * Serializable popup priorities, ordered from Default at zero up to Critical.
 */
using System;

namespace _Absorber.Core.Popup
{
    [Serializable]
    public enum PopupPriority
    {
        Default,
        Message,
        Critical
    }
}
