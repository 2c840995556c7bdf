/*
 * Opens a context menu as a popup at the mouse position. Options with IsValid false are dropped
 * before the menu is built. Once a handle exists, losing focus or picking an option closes it. A
 * handle that fails to open is disposed and null is returned.
 */
using System.Collections.Generic;
using System.Linq;
using _Absorber.AppUI.Components.Popup.Context;
using _Absorber.AppUI.Utility;
using _Absorber.Infrastructure.Popup;
using _Absorber.Infrastructure.UI.ContextMenu;
using UnityEngine;
using UnityEngine.UIElements;
using ContextMenu = _Absorber.AppUI.Components.Popup.Context.ContextMenu;

namespace _Absorber.AppUI.Components.Popup.PopupContainer.Extensions {
    public static class PopupContainerExtensions {
        public static PopupHandle<ContextMenu> OpenContextMenu(this PopupContainer container, ContextOptionPopup data) {
            return container.OpenContextMenu(data.Options);
        }

        public static PopupHandle<ContextMenu> OpenContextMenu(this PopupContainer container, IEnumerable<IContextMenuOption> data) {
            var contextMenu = new ContextMenu(data.Where(x => x.IsValid).ToList());

            // Created before the handle so focus tracking is in place for the menu. The handler is
            // attached only after a handle exists to close.
            FocusProperty focusProperty = new(true, contextMenu);
            var handle = container.CreateHandle(contextMenu, false);

            if (handle is null) {
                return null;
            }

            focusProperty.FocusChanged += (bool newFocus) => {
                if(!newFocus) {
                    handle.ClosePopup();
                }
            };
            
            contextMenu.OnOptionSelected += _ => {
                handle.ClosePopup();
            };

            // The mouse position is converted to panel coordinates. The popup's y is then taken
            // from the container's height minus that y, and x is used unchanged.
            var mousePos = RuntimePanelUtils.ScreenToPanel(container.Panel, Input.mousePosition);
            if (handle.OpenPopup(new() {
                x = mousePos.x,
                y = (container.Bounds.height - mousePos.y),
            }, true)) {
                return handle;
            } 
            
            handle.Dispose();
            return null;
        }
    }
}
