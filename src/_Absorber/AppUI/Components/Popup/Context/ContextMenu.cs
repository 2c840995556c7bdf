/*
 * Shows a list of context-menu options and reports which one was clicked. The constructor hands
 * the caller's option list straight to a ListView with fixed 20-pixel rows. The ListView calls
 * MakeItem to create row elements and BindItem to fill them as rows are recycled. A click flips
 * the bound option's state and then raises OnOptionSelected with the row index, so the option sees
 * the change before any listener does.
 */
using System;
using System.Collections.Generic;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;
using _Absorber.Infrastructure.UI.ContextMenu;
using Doozy.Runtime.UIElements.Extensions;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Components.Popup.Context {
    public class ContextMenu : VisualElement {
        private readonly ListView _listView;
        public event Action<int> OnOptionSelected;
        
        public ContextMenu(List<IContextMenuOption> options) {
            this
                .AddClass(Style_ContextMenu.ContextMenuRoot, Style_ItemList.ItemListRoot)
                .AddChildren(
                    _listView = new ListView() {
                        fixedItemHeight = 20,
                        virtualizationMethod = CollectionVirtualizationMethod.FixedHeight
                    }
                );

            // The option list is used as the source itself, not a copy, and row indices refer to
            // positions in it.
            _listView.itemsSource = options;
            _listView.makeItem    = MakeItem;
            _listView.bindItem    = BindItem;
        }

        /// <summary>
        /// Each created row gets its click callback here, once. Recycled rows keep that callback
        /// and only change their Index in BindItem.
        /// </summary>
        private ContextMenuItem MakeItem() {
            var item = new ContextMenuItem()
                .AddClass(Style_ItemList.Item);
            
            item.RegisterCallback<ClickEvent>(OnItemClicked);
            
            return item;
        }

        /// <summary>
        /// Entries that are not IContextMenuOption, or rows of another element type, are left as
        /// they are. Inactive options stay visible but can't be focused or clicked.
        /// </summary>
        private void BindItem(VisualElement visualElement, int i) {
            if (_listView.itemsSource[i] is not IContextMenuOption element) return;

            if (visualElement is not ContextMenuItem menuItem) return;

            menuItem.Index    = i;
            // The Active style marks a checked option. Null clears it when a recycled row is bound
            // to an unchecked one.
            menuItem.Checked  = element.GetCurrentState() ? Style_ItemList.Active : null;
            menuItem.Icon     = element.Icon;

            if (element.LocalizedText is not null) {
                menuItem.LocalizedText = element.LocalizedText;
            } else {
                menuItem.Text = element.Text;
            }

            menuItem.focusable = element.IsActive;
            menuItem.SetEnabled(element.IsActive);
        }

        private void OnItemClicked(ClickEvent evt) {
            // Disabled rows do nothing here, so an inactive option never toggles and never raises
            // the event.
            if (evt.currentTarget is not ContextMenuItem { } menuItem || !menuItem.IsEnabled()) return;
            if (_listView.itemsSource[menuItem.Index] is IContextMenuOption element) {
                element.ActivateOption(!element.GetCurrentState());
            }
            
            OnOptionSelected?.Invoke(menuItem.Index);
        }
    }
}
