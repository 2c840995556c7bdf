namespace CalriNia.VeldeLin.Definitions.UserActionsHistoryService
{
    /// <summary>
    /// A user action that can be undone and redone.
    /// </summary>
    public interface ICalriNiaUserAction
    {
        /// <summary>
        /// False once the action can no longer be applied; invalid actions are removed from the history.
        /// </summary>
        bool IsValid { get; }

        void Undo();

        void Redo();

        /// <summary>
        /// True when the action changed nothing; such actions are not logged.
        /// </summary>
        bool BeforeEqualsAfter();

        /// <summary>
        /// Removes obsolete entries from the stored values, e.g. of objects that have been deleted.
        /// </summary>
        void RemoveInvalidEntries();
    }
}
