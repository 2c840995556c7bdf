/*
 * Tracks a set of selected items that has one main selection, and raises events when an item is
 * selected, deselected or becomes the new main selection. Apart from these events, each selectable
 * can register its own callbacks, which receive a bool state. Both flags on SelectItem default to
 * true.
 */
using System;
using System.Collections.Generic;

namespace _Absorber.Core.Managers.Selection
{
    public interface ISelectionManager
    {
        public delegate void SelectionEvent(bool state);
        public delegate void ItemSelected(ISelectable selected);
        public delegate void ItemDeselected(ISelectable deselected);
        /// <summary>
        /// Receives both the old and the new main selection, so a handler can update both of them
        /// in one call.
        /// </summary>
        public delegate void MainSelectionChanged(ISelectable previous, ISelectable next);
        
        event ItemSelected OnSelected;
        event ItemDeselected OnDeselected;
        event MainSelectionChanged OnMainSelectionChanged;

        ISelectable GetMainSelection();
        IReadOnlyList<ISelectable> GetAllSelectedItems();

        bool IsSelected(ISelectable selectable);
        void SelectItem(ISelectable item, bool clearSelection = true, bool setAsMainSelection = true);
        void DeselectItem(ISelectable item);
        void ClearSelection();
        
        /// <summary>
        /// Callbacks are registered per listener, so ClearSelectableUpdates can drop all of one
        /// listener's callbacks at once.
        /// </summary>
        void RegisterToSelectableUpdates(ISelectable listener, SelectionEvent action);
        void WithdrawFromSelectableUpdates(ISelectable listener, SelectionEvent action);
        void ClearSelectableUpdates(ISelectable listener);

        /// <summary>
        /// KeepWhere and DeselectWhere each take a predicate run against the selected items, for
        /// filtering in bulk.
        /// </summary>
        void KeepWhere(Func<ISelectable, bool> filterFunc);
        void DeselectWhere(Func<ISelectable, bool> filterFunc);
    }
}
