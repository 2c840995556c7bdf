/*
 * Declares a sidebar builder asset whose only change to the built root is adding the black
 * background class from Style_AbsDesign, without calling the base ModifyElement.
 */
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.UIBuilder
{
    [CreateAssetMenu(fileName = "newSidebar", menuName = "UIBuilder/Sidebar")]
    public class SidebarUIBuilder : UIElementBuilder
    {
        protected override void ModifyElement(VisualElement root)
        {
            root.AddClass(Style_AbsDesign.AbsBackgroundBlack);
        }
    }
}
