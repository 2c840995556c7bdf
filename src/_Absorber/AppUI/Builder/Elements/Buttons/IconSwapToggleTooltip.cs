/*
 * Icon swap toggle with a localized tooltip whose text takes a state argument that names the
 * toggle's current value, using the On or Off label.
 */
using _Absorber.App.Utility;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Utility.Element;
using JetBrains.Annotations;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Buttons
{
    [UxmlElement]
    public partial class IconSwapToggleTooltip : IconSwapToggle
    {

        [UxmlAttribute, UsedImplicitly]
        public LocalizedString LocalizedText
        {
            get => _tooltipElement.LocalizedText;
            // The state argument is picked from the value at assignment time and attached before
            // the string is handed to the tooltip.
            set => _tooltipElement.LocalizedText = value.WithLocalArguments(("state", this.value ? OnArgument : OffArgument));
        }
        
        private readonly LocalizedTooltip _tooltipElement = new LocalizedTooltip();
    
        [UxmlAttribute, UsedImplicitly] public LocalizedString OnArgument { get; set; } = Locale_Labels.Enabled;
        [UxmlAttribute, UsedImplicitly] public LocalizedString OffArgument { get; set; } = Locale_Labels.Disabled;
    
        public IconSwapToggleTooltip()
        {
            this.AddChildren(_tooltipElement);
        }
    
        public override void SetValueWithoutNotify(bool newValue)
        {
            base.SetValueWithoutNotify(newValue);
            // Re-applies the state argument and refreshes, so the tooltip text follows each value
            // set without notification.
            LocalizedText.ApplyLocalArguments(("state", newValue ? OnArgument : OffArgument));
            LocalizedText.RefreshString();
        }
    }
}
