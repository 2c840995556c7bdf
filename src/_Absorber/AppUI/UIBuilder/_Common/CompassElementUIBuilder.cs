/*
 * Pairs a CompassElement with a CompassElementController when the builder runs, and aligns the
 * element to the flex end of its parent's cross axis.
 */
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.Controllers.Topbar;
using _Absorber.AppUI.Builder.Elements.Visual;
using _Absorber.AppUI.Utility.Style;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.UIBuilder._Common
{
    [CreateAssetMenu(fileName = "newCompassElementUIBuilder", menuName = "UIBuilder/CompassElementUIBuilder")]
    public class CompassElementUIBuilder : UIControllerBuilder
    {
        /// <summary>
        /// A new controller is returned on each call, so builds never share controller state.
        /// </summary>
        protected override IUlinkController? CreateController()
        {
            return new CompassElementController();
        }
        protected override VisualElement CreateElement()
        {
            var element = new CompassElement();
            element.AlignSelf(Align.FlexEnd);
            return element;
        }
    }
}
