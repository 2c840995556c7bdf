/*
 * Immutable holder pairing a message with a confirm action and an optional cancel action, which is
 * null when omitted.
 */
using System;

namespace _Absorber.App.Components.UI.Menu.Priority
{
    public class ConfirmationMenuData
    {
        public string Message { get; }
        public Action OnConfirm { get; }
        public Action OnCancel { get; }

        public ConfirmationMenuData(string message, Action onConfirm, Action onCancel = null)
        {
            Message = message;
            OnConfirm = onConfirm;
            OnCancel = onCancel;
        }
    }
}
