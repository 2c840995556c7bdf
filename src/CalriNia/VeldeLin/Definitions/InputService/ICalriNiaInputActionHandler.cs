/*
 * Extends the MRTK input action handler with started and ended events.
 */
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine.EventSystems;

namespace CalriNia.VeldeLin.Definitions.InputService
{
    /// <summary>
    /// T is not used in the signature, so every instantiation takes the same (object,
    /// InputActionEventArgs) arguments.
    /// </summary>
    public delegate void CalriNiaInputActionEventHandler<T>(object sender, InputActionEventArgs args);

    public interface ICalriNiaInputActionHandler : IMixedRealityInputActionHandler, IEventSystemHandler
    {
        event CalriNiaInputActionEventHandler<InputActionEventArgs> OnActionStartedEvent;
        event CalriNiaInputActionEventHandler<InputActionEventArgs> OnActionEndedEvent;
    }
}
