/*
 * Builds a VisualPanel with the given header and footer element types as the root, in place of the
 * base element or a plain VisualElement. The inherited build steps still style the panel and bind
 * its controller.
 */
using _Absorber.AppUI.Builder.Elements.Panel;
using _Absorber.AppUI.Utility.Style;
using Ulink.Runtime;            // IUlinkController
using UnityEngine.UIElements;   // VisualElement

namespace _Absorber.AppUI.UIBuilder._Abstract
{
    public abstract class UIPanelControllerBuilder<THeader, TFooter> : UIControllerBuilder where THeader : VisualElement, new()
                                                                                            where TFooter : VisualElement, new()
    {
        protected override VisualElement CreateElement()
        {
            VisualPanel<THeader, TFooter> panel = new VisualPanel<THeader, TFooter>();
            // With a flex grow of 1 the body takes up the free space left in the panel.
            panel.Body.FlexGrow(1f);
            return panel;
        }
    }
}
