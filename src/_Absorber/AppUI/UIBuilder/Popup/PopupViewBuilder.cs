/*
 * An asset builder, creatable from the UIBuilder/PopupView menu, that gives each CreateController
 * call a new PopupViewController and applies JustifyContentCenter to the root element it modifies.
 */
using _Absorber.AppUI.Controllers.Popup;
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.Utility.Style;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.UIBuilder.Popup {
    [CreateAssetMenu(fileName = "newPopupView", menuName = "UIBuilder/PopupView")]
    public class PopupViewBuilder : UIControllerBuilder {
        protected override IUlinkController CreateController()
        {
            return new PopupViewController();
        }

        protected override void ModifyElement(VisualElement root) {
            root.JustifyContentCenter();
        }
    }
}
