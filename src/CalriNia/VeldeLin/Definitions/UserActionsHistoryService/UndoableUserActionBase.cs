using System;

namespace CalriNia.VeldeLin.Definitions.UserActionsHistoryService
{
    /// <summary>
    /// Records copies of the before and after states and replays them through the handler.
    /// </summary>
    public abstract class UndoableUserActionBase<T> : ICalriNiaUserAction<T>
    {
        protected UndoableUserActionBase(T before, T after, UndoRedoHandler<T> handler, object sender)
        {
            Handler = handler;
            Sender = sender;
            // Copying only isolates the action from later changes to the caller's objects if
            // CopyValue duplicates reference types.
            CopyStates(before, after);
            IsValid = true;
        }

        private void CopyStates(T before, T after)
        {
            Before = CopyValue(before);
            After = CopyValue(after);
        }

        // use this method to define how the copy should look like
        // in case of struct or primitives: return it directly
        // in case of a reference type make a copy and return it
        protected abstract T CopyValue(T value);

        public abstract bool BeforeEqualsAfter();

        // use this method to remove obsolete entries in your before or after value
        // e.g. because your object has been deleted
        public abstract void RemoveInvalidEntries();

        public bool IsValid { get; protected set; }
        public UndoRedoHandler<T> Handler { get; }
        public object Sender { get; }
        public T Before { get; private set; }
        public T After { get; private set; }
        public Type ValueType => typeof(T);

        /// <summary>
        /// Redo calls the handler with (Before, After). Undo swaps the arguments. Invalid entries
        /// are pruned first, so the handler only gets what is kept.
        /// </summary>
        public void Redo()
        {
            RemoveInvalidEntries();
            Handler(Before, After);
        }

        public void Undo()
        {
            RemoveInvalidEntries();
            Handler(After, Before);
        }
    }
}
