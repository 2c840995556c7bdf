/*
 * Builds a single checkbox list row from three inspector values: a localized title, an optional
 * icon sprite and the starting checked state. The row element is returned without a wrapper, and
 * ModifyElement is left empty, so the inherited element changes are skipped.
 */
using _Absorber.AppUI.Builder.Elements.Lists;
using _Absorber.AppUI.Controllers;
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.Utility.Element;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.UIBuilder._Common
{
    [CreateAssetMenu(fileName = "ToggleRowItemUIBuilder", menuName = "UIBuilder/Common/ToggleRowItemUIBuilder")]
    public class ToggleRowItemUIBuilder : UIControllerBuilder
    {
        [SerializeField]
        private LocalizedString itemTitle;

        [SerializeField]
        private Sprite? itemSprite;

        [SerializeField]
        private bool itemDefaultState;

        protected override VisualElement CreateElement()
        {
            var element = new CheckBoxIconListViewElement
            {
                LocalizedText = itemTitle
            };

            // Without a sprite the element keeps whatever icon it had when it was constructed.
            if (itemSprite != null)
            {
                element.IconSprite = itemSprite;
            }

            // Applying the default this way raises no ChangeEvent, so value-change callbacks do
            // not fire for the initial state.
            element.SetValueWithoutNotify(itemDefaultState);

            return element;
        }
        
        protected override void ModifyElement(VisualElement root)
        {
        }
    }
}
