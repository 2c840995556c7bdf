namespace _Absorber.Infrastructure.Managers.Selection
{
    using System;
    using System.Collections.Generic;
    using _Absorber.Core.Managers.Absorber;
    using _Absorber.Core.Managers.Selection;

    /// <summary>
    /// Responsible for managing what gameobjects/items are selected in the current Absorber Scene at any given time and what happens to them when they are.
    /// Fires an action when selected or deselected so that the object does other things.
    /// Can select objects from Inpector, Animation, Main selection, UI Buttons or Map Objects etc.
    /// </summary>
    public class SelectionManager : AbsorberManager<SelectionManager>, ISelectionManager
    {
        /// <summary>
        /// All selection state and events live in this base instance; the manager only exposes it
        /// as a scene singleton.
        /// </summary>
        private ISelectionManager _manager = new SelectionManagerBase();

        /// <inheritdoc/>
        public event ISelectionManager.ItemSelected OnSelected
        {
            // Subscriptions are stored on the inner manager, so handlers fire from there.
            add => this._manager.OnSelected += value;
            remove => this._manager.OnSelected -= value;
        }

        /// <inheritdoc/>
        public event ISelectionManager.ItemDeselected OnDeselected
        {
            add => this._manager.OnDeselected += value;
            remove => this._manager.OnDeselected -= value;
        }

        /// <inheritdoc/>
        public event ISelectionManager.MainSelectionChanged OnMainSelectionChanged
        {
            add => this._manager.OnMainSelectionChanged += value;
            remove => this._manager.OnMainSelectionChanged -= value;
        }

        /// <inheritdoc/>
        public ISelectable GetMainSelection() => this._manager.GetMainSelection();

        /// <inheritdoc/>
        public IReadOnlyList<ISelectable> GetAllSelectedItems() => this._manager.GetAllSelectedItems();

        /// <inheritdoc/>
        public bool IsSelected(ISelectable selectable) => this._manager.IsSelected(selectable);

        /// <inheritdoc/>
        public void SelectItem(ISelectable item, bool clearSelection = true, bool setAsMainSelection = true)
            => this._manager.SelectItem(item, clearSelection, setAsMainSelection);

        /// <inheritdoc/>
        public void DeselectItem(ISelectable item) => this._manager.DeselectItem(item);

        /// <inheritdoc/>
        public void ClearSelection() => this._manager.ClearSelection();

        /// <inheritdoc/>
        public void RegisterToSelectableUpdates(ISelectable listener, ISelectionManager.SelectionEvent action)
            => this._manager.RegisterToSelectableUpdates(listener, action);

        /// <inheritdoc/>
        public void WithdrawFromSelectableUpdates(ISelectable listener, ISelectionManager.SelectionEvent action)
            => this._manager.WithdrawFromSelectableUpdates(listener, action);

        /// <inheritdoc/>
        public void ClearSelectableUpdates(ISelectable listener) => this._manager.ClearSelectableUpdates(listener);

        /// <inheritdoc/>
        public void KeepWhere(Func<ISelectable, bool> filterFunc) => this._manager.KeepWhere(filterFunc);

        /// <inheritdoc/>
        public void DeselectWhere(Func<ISelectable, bool> filterFunc) => this._manager.DeselectWhere(filterFunc);
    }
}
