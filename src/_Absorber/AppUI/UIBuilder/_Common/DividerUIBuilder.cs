/*
 * Declares a divider builder asset that returns a new DividerElement as its element and keeps the
 * inherited element modification.
 */
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.Builder.Elements.Visual;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.UIBuilder._Common
{
    [CreateAssetMenu(fileName = "newDivider", menuName = "UIBuilder/Common/Divider")]
    public class DividerUIBuilder : UIElementBuilder
    {
        protected override VisualElement CreateElement()
        {
            return new DividerElement();
        }
    }
}
