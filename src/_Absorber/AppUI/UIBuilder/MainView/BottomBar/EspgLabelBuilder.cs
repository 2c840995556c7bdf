/*
 * Builds a single label with the light font class and a fixed coordinate system text.
 */
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.Utility.Element;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.UIBuilder.MainView.BottomBar
{
    [CreateAssetMenu(fileName = "newEspgLabelBuilder", menuName = "UIBuilder/Bottombar/EspgLabelBuilder")]
    public class EspgLabelBuilder : UIElementBuilder
    {
        protected override VisualElement CreateElement()
        {
            var label = new Label();
            label.AddClass(Style_AbsDesign.AbsFontLight);
            // The text is a plain literal rather than a LocalizedString, so it stays the same
            // whatever locale is active.
            label.text = "ESPG::4326";
            return label;
        }
    }
}
