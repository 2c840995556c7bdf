/*
 * Creates a SwitchElement with the base controller setup, and its empty ModifyElement override
 * applies no extra styling.
 */
using _Absorber.AppUI.Builder.Elements.Toggle;
using _Absorber.AppUI.UIBuilder._Abstract;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.UIBuilder.MainView
{
    [CreateAssetMenu(fileName = "newSwitch", menuName = "UIBuilder/Switch")]
    public class SwitchUIBuilder : UIControllerBuilder
    {
        protected override VisualElement CreateElement() => new SwitchElement();

        protected override void ModifyElement(VisualElement root)
        {
        }
    }
}
