namespace CalriNia.VeldeLin.Definitions.UserActionsHistoryService
{
    /// <summary>
    /// Applies a change of a value from one state to the other (After to Before on undo, Before to After on redo).
    /// </summary>
    public delegate void UndoRedoHandler<T>(T from, T to);
}
