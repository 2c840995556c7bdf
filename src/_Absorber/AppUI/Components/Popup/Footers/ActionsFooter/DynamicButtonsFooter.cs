/*
 * Builds a footer row of localized buttons added in call order. Each button is created, styled,
 * typed and appended to the element, then returned so the caller can attach handlers or change it
 * further.
 */
using System.Collections.Generic;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;
using JetBrains.Annotations;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Components.Popup.Footers.ActionsFooter {
    [UsedImplicitly]
    public class DynamicButtonsFooter : VisualElement 
    {
        private readonly List<LocalizedButton> _buttons = new();
        public DynamicButtonsFooter() {
            this.AddClass(Style_DynamicButtonsFooter.DynamicButtonsFooter);
        }

        /// <summary>
        /// Same as the overload below with no localized text, so the button keeps its default
        /// label.
        /// </summary>
        public LocalizedButton InsertButton(string buttonName, LocalizedButtonType buttonType, params StyleEntry[] extraStyles) {
            return InsertButton(buttonName, buttonType, null, extraStyles);
        }
        
        public LocalizedButton InsertButton(string buttonName, LocalizedButtonType buttonType, UnityEngine.Localization.LocalizedString buttonText, params StyleEntry[] extraStyles) {
            // Every button gets the H4 label style and then the caller's extra styles, in that
            // order.
            var resultButton = new LocalizedButton()
                .SetName(buttonName)
                .AddClass(Style_Label.H4) 
                .AddClass(extraStyles);
            
            resultButton.SetButtonType(buttonType);
            // A null buttonText leaves the button's current text as it is.
            if (buttonText is not null) resultButton.LocalizedText = buttonText;
            
            _buttons.Add(resultButton);
            Add(resultButton);
            return resultButton;
        }
    }
}
