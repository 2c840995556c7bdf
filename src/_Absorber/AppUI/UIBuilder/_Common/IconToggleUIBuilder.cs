/*
 * Builds an IconToggle showing the serialized icon sprite inside a plain container. The toggle
 * flex-grows to fill the container, and the container is what the builder returns.
 */
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.Utility.Element;
using UnityEngine;
using UnityEngine.UIElements;
using _Absorber.AppUI.Utility.Style;
using _Absorber.AppUI.Builder.Elements.Buttons;

namespace _Absorber.AppUI.UIBuilder._Common
{
    [CreateAssetMenu(fileName = "newIconToggleUIBuilder", menuName = "UIBuilder/Common/IconToggleUIBuilder")]
    public class IconToggleUIBuilder : UIControllerBuilder
    {
        [SerializeField]
        private Sprite icon;

        protected override VisualElement CreateElement()
        {
            var element = new IconToggle().FlexGrow();
            element.Icon = icon;
            
            // AddChildren returns the container itself, not the toggle, so the wrapper becomes the
            // built element.
            var container  = new VisualElement().AddChildren(element);
            return container;
        }
    }
}
