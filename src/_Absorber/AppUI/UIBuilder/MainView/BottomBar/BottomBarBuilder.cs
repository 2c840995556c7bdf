/*
 * Adds a menu entry for a bottom bar builder asset whose ModifyElement override is empty, so it
 * adds nothing to the element it is given.
 */
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.UIBuilder._Common;
using Doozy.Runtime.UIElements;
using Doozy.Runtime.UIElements.Extensions;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.UIBuilder.MainView.BottomBar
{
    [CreateAssetMenu(fileName = "newBottomBarBuilder", menuName = "UIBuilder/BottomBarBuilder")]
    public class BottomBarBuilder : UIElementBuilder
    {
        protected override void ModifyElement(VisualElement root)
        {
        }
    }
}
