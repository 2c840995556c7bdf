using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Builder.Elements.CompoundComponents.Footer;
using _Absorber.AppUI.Builder.Elements.CompoundComponents.Header;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Utility.Element;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Popup
{
    /// <summary>
    ///     A popup menu element for user input tasks.
    ///     Contains a header, footer, and LocalizedInputField for user input forms.
    /// </summary>
    [UxmlElement]
    public partial class InputPopupElement :
        GenericPopupMenu<GenericHeader, OkCancelButtonGroupElement>
    {
        public LocalizedInputField InputField { get; private set; }

        /// <summary>
        /// The input field goes into Body, which the base popup supplies; no children are added to
        /// the popup itself here.
        /// </summary>
        public InputPopupElement()
        {
            this.AddClass(Style_Input.InputRoot);

            // IsDefaultFocus marks this field as the one that takes focus, so the user can type as
            // soon as the popup opens.
            InputField = new LocalizedInputField()
                .SetName("abs-input-field")
                .IsDefaultFocus();
            
            Body.Add(InputField);
        }
    }
}
