using _Absorber.AppUI.Builder.Elements.CompoundComponents.Header;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Panel
{
    /// <summary>
    ///     A VisualPanel class that sets the styles to format the popup dialog elements and initialize the header, body, and footer.
    /// </summary>
    public class PopupDialogPanel<THeader, TFooter> :
        VisualPanel<THeader, TFooter>
        where THeader : PopupIconHeader, new()
        where TFooter : VisualElement, new()
    {
        public PopupDialogPanel()
        {
            // The popup has a fixed size of 420 by 240. Body content that is taller than this has
            // to fit within it.
            this.AddClass(
                    Style_Popup.PopupRoot)
                .Width(420)
                .Height(240);

            Body.AddClass(Style_Popup.PopupBody);
            // Centering the Body's children places short popup content in the middle, between the
            // header and the footer.
            Body.JustifyContent(Justify.Center);
        }
    }
}
