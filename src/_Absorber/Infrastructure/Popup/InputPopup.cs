/*
 * Popup description for text input. On top of PopupData it carries a hint, initial text, a result
 * callback and a validation function, set through chainable methods that return the InputPopup.
 */
using System;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using UnityEngine.Localization;

namespace _Absorber.Infrastructure.Popup
{
    public class InputPopup : PopupData, IPopupInput
    {
        /// <summary>
        /// Hides the base Position with a Center default; code holding this object as PopupData
        /// reads and writes the base property instead.
        /// </summary>
        public new PopupPosition Position { get; set; } = PopupPosition.Center;
        
        
        public string InputHint { get; set; }
        public string InitialText { get; set; }
        public LocalizedString LocalizedInputHint { get; set; }
        public Action<string> Result { get; set; }
        public Func<string, bool> Validate { get; set; }
        
        public InputPopup SetInputHint(string hint)
        {
            return this;
        }

        public InputPopup SetInputHint(LocalizedString hint)
        {
            return this;
        }


        public InputPopup SetInitialText(string text)
        {
            InitialText = text;
            return this;
        }

        public InputPopup PerformOnResult(Action<string> onResult = null)
        {
            // Delegates are combined, so repeated calls add handlers rather than replace them, and
            // null adds nothing.
            Result += onResult;
            return this;
        }

        public InputPopup AddResultValidation(Func<string, bool> validate = null)
        {
            // When several validators are added, invoking this multicast Func returns only the
            // last one's result.
            Validate += validate;
            return this;
        }
    }
}
