/*
 * Extends the button builder so that the serialized platform functions reach the controller, but
 * only when the base builder creates a PlatformHookController. ModifyElement is emptied, so the
 * inherited element changes are skipped.
 */
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Controllers;
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using _Absorber.Core.Utility.Platform;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.UIBuilder._Common
{
    [CreateAssetMenu(fileName = "newPlatformFolderButton", menuName = "UIBuilder/Common/PlatformFolderButton")]
    public class PlatformFolderButton : ButtonUIBuilder
    {
        [SerializeField]
        private IPlatformFunctions platformFunctions;

        protected override void ModifyElement(VisualElement root)
        {
        }

        protected override IUlinkController? CreateController()
        {
            var base_ = base.CreateController();
            
            // Any other controller type, or null, is returned unchanged and is given no platform
            // functions.
            if (base_ is PlatformHookController controller)
            {
                controller.SetPlatformFunctions(platformFunctions);
            }

            return base_;
        }
    }
}
