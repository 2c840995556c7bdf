/*
 * Keeps an undo stack and a redo stack of user actions and moves each action between them.
 * AddAction pushes onto undo and empties redo, Undo pops from undo, reverts the action and pushes
 * it to redo, and Redo does the reverse. Undo, Redo and UndoUntilLast first prune invalid entries
 * from both stacks, so a popped action has passed the IsValid check. Every change made through
 * these methods raises UpdatedStacksEvent with the current CanUndo and CanRedo values.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.Collections;
using CalriNia.VeldeLin.Definitions.UserActionsHistoryService;
using System.Linq;
using UnityEngine;

namespace CalriNia.Services.UserActionsHistoryService {

    /// <inheritdoc cref="IVeldeLinService" />
    public class CalriNiaUserActionsHistoryService : BaseVeldeLinService, ICalriNiaUserActionsHistoryService
    {
        public class UndoRedoStack : DropoutStack<ICalriNiaUserAction>
        {
            /// <summary>
            /// Passes int.MaxValue to the base stack along with the optional starting items.
            /// </summary>
            public UndoRedoStack(IEnumerable<ICalriNiaUserAction> origin = null) : base(int.MaxValue, origin)
            {
            }

            public bool ContainsAny<T>() where T : ICalriNiaUserAction
            {
                return _items.Any(item => item is T);
            }

            /// <summary>
            /// Scans from the last TBookmark in _items, that index included, to the end of the
            /// list. Returns false when there is no bookmark, and a bookmark that is also a TSearch
            /// counts as a match.
            /// </summary>
            public bool ContainsAnySinceLast<TBookmark, TSearch>() where TBookmark : ICalriNiaUserAction where TSearch : ICalriNiaUserAction
            {
                var lastIndex = _items.FindLastIndex(item => item is TBookmark);
                if (lastIndex >= 0)
                {
                    for (int i = lastIndex; i < _items.Count; i++)
                    {
                        if (_items[i] is TSearch)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }

            public void RemoveInvalidEntries()
            {
                // Drops every entry whose IsValid is false and keeps the rest in their order.
                _items.RemoveAll(item => !item.IsValid);
            }
        }

        private readonly UndoRedoStack _undoStack = new UndoRedoStack();
        private readonly UndoRedoStack _redoStack = new UndoRedoStack();

        /// <inheritdoc />
        public CalriNiaUserActionsHistoryService() { }

        public CalriNiaUserActionsHistoryService(BaseCalriNiaUserActionsHistoryServiceConfiguration configurationProfile, Type appServiceInterfaceType) : base(configurationProfile, appServiceInterfaceType)
        {
        }

        public void Initialize(BaseCalriNiaUserActionsHistoryServiceConfiguration userActionHistoryProfile, Type userActionHistoryInterface)
        {
            InitializeProfile(userActionHistoryProfile, userActionHistoryInterface);
        }

        #region ICalriNiaService Implementation

        /// <inheritdoc />
        public override void InitializeSelf()
        {
            base.InitializeSelf();

            OnInitializationCompletedSuccessfully();
        }

        #endregion ICalriNiaService Implementation

        #region Public Methods
        public bool CanUndo => _undoStack.Peek(out _);

        public bool CanRedo => _redoStack.Peek(out _);

        public event Action<bool, bool> UpdatedStacksEvent;

        public void UndoUntilLast<T>() where T : ICalriNiaUserAction
        {
            RemoveInvalidEntries();
            // When no T is on the undo stack, returns without undoing anything or raising the
            // event.
            if (!_undoStack.Any(p => p is T))
            {
                return;
            }
            // Each non-T entry that is popped is undone and moved to redo. The first T that Pop
            // returns ends the loop and goes onto neither stack.
            while (_undoStack.Pop(out var entry) && !(entry is T))
            {
                entry.Undo();
                _redoStack.Push(entry);
            }

            UpdatedStacksEvent?.Invoke(CanUndo, CanRedo);
        }

        public void AddAction(ICalriNiaUserAction action)
        {
            // An action whose before and after states are equal is not recorded, and the redo
            // stack is left as it was.
            if (action.BeforeEqualsAfter())
            {
                return;
            }
            _undoStack.Push(action);
            // A new action starts a new branch of history, so actions undone earlier can no longer
            // be redone.
            _redoStack.Clear();
            UpdatedStacksEvent?.Invoke(CanUndo, CanRedo);
        }

        public void RemoveInvalidEntries()
        {
            // Each entry prunes its own invalid contents before the stack drops the entries whose
            // IsValid is false.
            foreach (var entry in _undoStack)
            {
                entry.RemoveInvalidEntries();
            }

            _undoStack.RemoveInvalidEntries();

            foreach (var entry in _redoStack)
            {
                entry.RemoveInvalidEntries();
            }
            _redoStack.RemoveInvalidEntries();
            UpdatedStacksEvent?.Invoke(CanUndo, CanRedo);
        }

        public bool UndoContains<T>() where T : ICalriNiaUserAction
        {
            return _undoStack.ContainsAny<T>();
        }

        public bool UndoContainsAnySinceLast<TBookmark, TSearch>() where TBookmark : ICalriNiaUserAction where TSearch : ICalriNiaUserAction
        {
            return _undoStack.ContainsAnySinceLast<TBookmark, TSearch>();
        }

        public void Undo()
        {
            RemoveInvalidEntries();
            // With an empty undo stack this does nothing and raises no event.
            if (!_undoStack.Pop(out var entry))
            {
                return;
            }
            entry.Undo();
            _redoStack.Push(entry);
            UpdatedStacksEvent?.Invoke(CanUndo, CanRedo);
        }

        public void Redo()
        {
            RemoveInvalidEntries();
            if (!_redoStack.Pop(out var entry))
            {
                return;
            }
            entry.Redo();
            _undoStack.Push(entry);
            UpdatedStacksEvent?.Invoke(CanUndo, CanRedo);
        }

        #endregion Public Methods
    }
}
