/*
 * Execution priorities for input handlers: Global is 0, Modal is 1 and Fallback is 2.
 */
namespace CalriNia.VeldeLin.Definitions.InputService
{
    public enum InputHandlerExecutionPriority
    {
        Global,
        Modal,
        Fallback
    }
}
