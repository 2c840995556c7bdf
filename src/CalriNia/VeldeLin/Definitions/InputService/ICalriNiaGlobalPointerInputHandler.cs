namespace CalriNia.VeldeLin.Definitions.InputService
{
    /// <summary>
    /// A pointer input handler registered globally, receiving pointer events without focus.
    /// </summary>
    public interface ICalriNiaGlobalPointerInputHandler : ICalriNiaPointerInputHandler
    {
    }
}
