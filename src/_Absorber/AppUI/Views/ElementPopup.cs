/*
 * Popup data that wraps a visual element with an optional controller. The element is made
 * draggable on request, and Position starts at the default placement.
 */
using _Absorber.AppUI.Utility.Element;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Infrastructure.Popup;
using Ulink.Runtime;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Views
{
    public class ElementPopup : PopupData
    {
        public IUlinkController Controller { get; private set; }

        public PopupPosition Position { get; set; } = PopupPosition.Default;

        public ElementPopup(
            VisualElement element,
            IUlinkController controller = null,
            bool isDraggable = false
        )
        {
            VisualElement = element;
            Controller = controller;

            if (isDraggable) VisualElement.MakeDraggable();
        }
    }
}
