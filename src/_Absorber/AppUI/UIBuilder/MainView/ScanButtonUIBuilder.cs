/*
 * Declares a button builder asset that pairs its element with a new QRScanController instead of
 * the base controller.
 */
using _Absorber.AppUI.Controllers.Topbar;
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.UIBuilder._Common;
using _Absorber.AppUI.Utility.Style;
using Sirenix.OdinInspector;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.UIBuilder.MainView
{
    [CreateAssetMenu(fileName = "newScanButton", menuName = "UIBuilder/ScanButton")]
    public class ScanButtonUIBuilder : ButtonUIBuilder
    {
        [SerializeField] private Sprite scanIcon;

        protected override IUlinkController CreateController() => new QRScanController();

        /// <summary>
        /// Empty override, so no styling or children are added to the button here.
        /// </summary>
        protected override void ModifyElement(VisualElement root)
        {
        }
    }
}
