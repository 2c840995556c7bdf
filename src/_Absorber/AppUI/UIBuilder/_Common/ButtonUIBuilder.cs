/*
 * Builds a button asset's element as a plain VisualElement wrapper holding one IconButton made
 * from the serialized sprite. The button is set to flex-grow so it fills the wrapper, and the
 * wrapper is what gets returned.
 */
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.UIBuilder._Common
{
    [CreateAssetMenu(fileName = "newButton", menuName = "UIBuilder/Common/Button")]
    public class ButtonUIBuilder : UIControllerBuilder
    {
        [SerializeField]
        private Sprite image;

        protected override VisualElement CreateElement()
        {
            var element = new VisualElement();
            var button = new IconButton(image).FlexGrow();
            element.Add(button);

            return element;
        }
    }
   
}
