using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Extensions;
using ZLinq;

namespace _Absorber.Core.Managers.Selection
{
    /// <summary>
    /// Keeps an ordered selection list whose first element is always the main selection; listeners
    /// are notified through events and per-item wrappers.
    /// </summary>
    public class SelectionManagerBase : ISelectionManager
    {
        private readonly List<ISelectable> _currentSelection = new();
        /// <summary>
        /// Per-item callbacks live here, separate from the selection list, so an item can have
        /// listeners without being selected.
        /// </summary>
        private readonly Dictionary<ISelectable, SelectableDelegateWrapper> _delegateLookup = new();

        public event ISelectionManager.ItemSelected OnSelected;
        public event ISelectionManager.ItemDeselected OnDeselected;
        public event ISelectionManager.MainSelectionChanged OnMainSelectionChanged;

        public ISelectable GetMainSelection()
        {
            // Index zero is the main selection, so an empty list means there is no main selection
            // and null is returned.
            return _currentSelection.Count > 0 ? _currentSelection.First() : null;
        }

        public IReadOnlyList<ISelectable> GetAllSelectedItems()
        {
            return _currentSelection.AsReadOnly();
        }

        public bool IsSelected(ISelectable selectable)
        {
            return _currentSelection.AsValueEnumerable().Contains(selectable);
        }

        /// <summary>
        /// With clearSelection true, every current item is deselected first, so the new item always
        /// ends up as the only one and becomes main.
        /// </summary>
        public void SelectItem(ISelectable item, bool clearSelection = true, bool setAsMainSelection = true)
        {
            // handle clear
            if (clearSelection)
            {
                ClearSelection();
            }

            // Check if item was already selected
            SelectableDelegateWrapper wrapper;
            // Re-selecting an item never fires OnSelected again; at most it is moved to the front
            // to become main.
            if (_currentSelection.Contains(item))
            {
                if (!setAsMainSelection || _currentSelection.Count <= 1)
                    return;

                ISelectable mainSelection = _currentSelection.First();
                if (mainSelection == item)
                    return;

                // Moving the item to index zero keeps the rule that the first element is the main
                // selection.
                _currentSelection.Remove(item);
                _currentSelection.Insert(0, item);
                OnMainSelectionChanged?.Invoke(mainSelection, item);
                return;
            }

            // Add to selection
            if (_currentSelection.Count == 0)
            {
                // Into an empty list the item becomes main whatever setAsMainSelection says, and
                // OnMainSelectionChanged reports it.
                _currentSelection.Add(item);
                OnMainSelectionChanged?.Invoke(null, item);
            }
            else if (setAsMainSelection)
            {
                ISelectable mainSelection = _currentSelection.First();
                _currentSelection.Insert(0, item);
                OnMainSelectionChanged?.Invoke(mainSelection, item);
            }
            else
            {
                // Appending at the end leaves the current main selection unchanged.
                _currentSelection.Add(item);
            }

            // mark as selected
            item.SetSelected(true);
            if (_delegateLookup.TryGetValue(item, out wrapper))
            {
                wrapper.Invoke(true);
            }

            OnSelected?.Invoke(item);
        }


        /// <summary>
        /// Callbacks fire even when the item was not selected, but OnDeselected fires only if it
        /// was actually removed.
        /// </summary>
        public void DeselectItem(ISelectable item)
        {
            item.SetSelected(false);

            SelectableDelegateWrapper wrapper;
            if (_delegateLookup.TryGetValue(item, out wrapper))
            {
                wrapper.Invoke(false);
            }

            // Check if the item is the main selection
            var isMainSelection = _currentSelection.FirstOrDefault() == item;

            // Remove the item from the selection list
            if (_currentSelection.Remove(item))
            {
                OnDeselected?.Invoke(item);
            }

            // If the item was not the main selection, return
            if (!isMainSelection)
                return;

            // Otherwise, update the main selection to the next item, or set to null if no items remain
            ISelectable newMainSelection = _currentSelection.Count == 0 ? null : _currentSelection[0];
            // The old main is reported as replaced by the next item in order, or by null when the
            // list is now empty.
            OnMainSelectionChanged?.Invoke(item, newMainSelection);
        }

        /// <summary>
        /// Each item gets OnDeselected, and the main-selection change is reported once at the end
        /// rather than once per removal.
        /// </summary>
        public void ClearSelection()
        {
            if (_currentSelection.Count == 0)
                return;

            var mainSelection = GetMainSelection();

            // mark everything as unselected before clearing the list to avoid invoke storms
            _currentSelection.ForEach(x =>
            {
                x.SetSelected(false);
                SelectableDelegateWrapper wrapper;
                if (_delegateLookup.TryGetValue(x, out wrapper))
                {
                    wrapper.Invoke(false);
                }

                OnDeselected?.Invoke(x);
            });

            _currentSelection.Clear();

            // update selection
            if (mainSelection != null)
                OnMainSelectionChanged?.Invoke(mainSelection, null);
        }


        /// <summary>
        /// Registers the specified action to be called when the selectable item is updated.
        /// </summary>
        /// <param name="listener"></param>
        /// <param name="action"></param>
        public void RegisterToSelectableUpdates(ISelectable listener, ISelectionManager.SelectionEvent action)
        {
            if (!_delegateLookup.TryGetValue(listener, out var wrapper))
            {
                wrapper = new SelectableDelegateWrapper(listener);
                _delegateLookup[listener] = wrapper;
            }

            // Adding the same action twice subscribes it twice, so it must be withdrawn twice.
            wrapper.SelectionEvent += action;
        }

        /// <summary>
        /// Removes the specified action from being called when the selectable item is updated
        /// </summary>
        /// <param name="listener">The <see cref="ISelectable"/> holding the <see cref="ISelectionManager.SelectionEvent"/> to be removed</param>
        /// <param name="action">The <see cref="ISelectionManager.SelectionEvent"/> to be removed</param>
        public void WithdrawFromSelectableUpdates(ISelectable listener, ISelectionManager.SelectionEvent action)
        {
            if (!_delegateLookup.TryGetValue(listener, out var wrapper))
            {
                return;
            }

            wrapper.SelectionEvent -= action;
            // Once the last action is gone the entry is dropped, so the lookup does not keep items
            // with no listeners.
            if (wrapper.IsEmpty())
            {
                ClearSelectableUpdates(listener);
            }
        }

        /// <summary>
        /// Clears all subscriptions for the given listener
        /// </summary>
        /// <param name="listener"></param>
        public void ClearSelectableUpdates(ISelectable listener)
        {
            if (_delegateLookup.Remove(listener, out var wrapper))
            {
                wrapper.Dispose();
            }
        }

        public void KeepWhere(Func<ISelectable, bool> filterFunc)
        {
            // Removes every item the filter rejects; for example, a filter that keeps only visible
            // items deselects the hidden ones.
            DeselectWhere(x => !filterFunc(x));
        }

        public void DeselectWhere(Func<ISelectable, bool> filterFunc)
        {
            if (_currentSelection.Count == 0)
                return;

            DeselectMany(_currentSelection.AsValueEnumerable().Where(filterFunc));
        }

        private void DeselectMany<TE>(ValueEnumerable<TE, ISelectable> toDisable) where TE : struct, IValueEnumerator<ISelectable>
        {
            var currentMainSelection = GetMainSelection();
            // The matches are copied to an array first because removing items while enumerating
            // the list itself would break the enumeration.
            foreach (var item in toDisable.ToArray())
            {
                item.SetSelected(false);
                SelectableDelegateWrapper wrapper;
                if (_delegateLookup.TryGetValue(item, out wrapper))
                {
                    wrapper.Invoke(false);
                }

                if (_currentSelection.Remove(item))
                    OnDeselected?.Invoke(item);
            }

            // update new main selection
            var newMainSelection = GetMainSelection();
            // A single change event is fired only if the front item differs after all removals.
            if (currentMainSelection != newMainSelection)
            {
                OnMainSelectionChanged?.Invoke(currentMainSelection, newMainSelection);
            }
        }

        private class SelectableDelegateWrapper : IDisposable
        {
            public readonly ISelectable Owner;
            public event ISelectionManager.SelectionEvent SelectionEvent;

            public SelectableDelegateWrapper(ISelectable owner) => Owner = owner;
            public void Invoke(bool state) => SelectionEvent?.Invoke(state);

            public bool IsEmpty() => SelectionEvent == null;
            public void Dispose() => SelectionEvent = null;
        }
    }
}
