// Stand-in for Ulink's Ulink.Runtime.UlinkExtensions (UI Toolkit controller binding library): attaches a controller to an element and binds it while the element is on a panel.
using UnityEngine.UIElements;

namespace Ulink.Runtime
{
    public static class UlinkExtensions
    {
        /// <summary>
        /// Hands <paramref name="element"/> to the controller, binds it at once when the element is
        /// already on a panel, and from then on binds on attach and unbinds on detach of the element itself.
        /// </summary>
        public static void Initialize(this IUlinkController controller, VisualElement element)
        {
            if (controller == null || element == null) return;
            controller.OnSerialize(element);
            if (element.panel != null) controller.Bind();
            element.RegisterCallback<AttachToPanelEvent>(evt =>
            {
                if (evt.target == element) controller.Bind();
            });
            element.RegisterCallback<DetachFromPanelEvent>(evt =>
            {
                if (evt.target == element) controller.Unbind();
            });
        }
    }
}
