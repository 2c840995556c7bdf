namespace CalriNia.VeldeLin.Definitions.UserActionsHistoryService
{
    /// <summary>
    /// A user action that changed a value of type T from Before to After.
    /// </summary>
    public interface ICalriNiaUserAction<T> : ICalriNiaUserAction
    {
        T Before { get; }
        T After { get; }
    }
}
