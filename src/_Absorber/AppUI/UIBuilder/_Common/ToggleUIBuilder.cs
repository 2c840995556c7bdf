/*
 * Wraps an IconSwapToggle in a plain container. The toggle is built from the serialized off and on
 * sprites and flex-grows to fill the container. The container is returned as the builder's
 * element, so any styling of the root hits the wrapper rather than the toggle.
 */
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.Utility.Element;
using UnityEngine;
using UnityEngine.UIElements;
using _Absorber.AppUI.Utility.Style;
using _Absorber.AppUI.Builder.Elements.Buttons;
using StyleKeyword = UnityEngine.UIElements.StyleKeyword;

namespace _Absorber.AppUI.UIBuilder._Common
{
    [CreateAssetMenu(fileName = "newUIToggleBuilder", menuName = "UIBuilder/Common/UIToggleBuilder")]
    public class ToggleUIBuilder : UIControllerBuilder
    {
        [SerializeField]
        private Sprite offImage;

        [SerializeField]
        private Sprite onImage;

        protected override VisualElement CreateElement()
        {
            var element = new IconSwapToggle(offImage, onImage).FlexGrow();
            
            var container  = new VisualElement().AddChildren(element);
            return container;
        }
    }
}
