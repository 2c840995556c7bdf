namespace CalriNia.VeldeLin.Definitions.InputService
{
    /// <summary>
    /// A pointer input handler that holds modal input priority while its pointer is pressed.
    /// </summary>
    public interface ICalriNiaModalPointerInputHandler : ICalriNiaPointerInputHandler
    {
    }
}
