/*
 * Declares a topbar builder asset, created from the asset menu, whose ModifyElement override is
 * empty and skips the base version, leaving the built root as is.
 */
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.UIBuilder
{
    [CreateAssetMenu(fileName = "newTopbar", menuName = "UIBuilder/Topbar")]
    public class TopbarUIBuilder : UIElementBuilder
    {
        protected override void ModifyElement(VisualElement root)
        {
        }
    }
}
