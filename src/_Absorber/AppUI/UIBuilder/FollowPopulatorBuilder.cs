/*
 * Declares a follow populator controller builder asset; its ModifyElement override is empty and
 * skips the base version, so the built root is left untouched.
 */
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.Utility.Style;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.UIBuilder
{
    [CreateAssetMenu(fileName = "newFollowPopulator", menuName = "UIBuilder/FollowPopulator")]
    public class FollowPopulatorBuilder : UIControllerBuilder
    {
        protected override void ModifyElement(VisualElement root)
        {
        }
    }
}
