using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Physics;
using UnityEngine.EventSystems;


namespace CalriNia.VeldeLin.Definitions.InputService
{
    /// <summary>
    ///     Custom pointer-related input handler interface to be used with <see cref="ICalriNiaInputService" />
    ///     which exposes events now accepting <see cref="InteractionPointerEventArgs" />
    ///     furthermore, the interface adds the method 
    ///     <see cref="ICalriNiaInteractionPointerInputHandler.GetInteractionPointerEventArgs(IMixedRealityPointer, out InteractionPointerEventArgs)" />
    ///     which may be used to retrieve <see cref="InteractionPointerEventArgs" /> for events that are 
    ///     currently processed by a <see cref="IMixedRealityPointer" />
    /// </summary>
    public interface ICalriNiaInteractionPointerInputHandler : ICalriNiaPointerInputHandler, IMixedRealityPointerHandler, IEventSystemHandler
    {
        /// <summary>
        /// Follows the bool-plus-out pattern; read interactionPointerEventArgs only when this
        /// returns true, which concerns a pointer whose events are being processed.
        /// </summary>
        bool GetInteractionPointerEventArgs(IMixedRealityPointer pointer, out InteractionPointerEventArgs interactionPointerEventArgs);
    }
}
