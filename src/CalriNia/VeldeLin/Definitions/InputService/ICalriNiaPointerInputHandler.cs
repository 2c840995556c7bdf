/*
 * Extends the MRTK pointer handler with events for pointer down, position update, pointer up and
 * click.
 */
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine.EventSystems;


namespace CalriNia.VeldeLin.Definitions.InputService
{
    /// <summary>
    /// Here the type parameter, named PointerEventArgs, is the type of args; the events close it
    /// with whatever type that name refers to at interface level.
    /// </summary>
    public delegate void CalriNiaPointerEventHandler<PointerEventArgs>(object sender, PointerEventArgs args);

    public interface ICalriNiaPointerInputHandler : IMixedRealityPointerHandler, IEventSystemHandler
    {
        event CalriNiaPointerEventHandler<PointerEventArgs> OnPointerDownEvent;
        event CalriNiaPointerEventHandler<PointerEventArgs> OnPositionUpdateEvent;
        event CalriNiaPointerEventHandler<PointerEventArgs> OnPointerUpEvent;
        event CalriNiaPointerEventHandler<PointerEventArgs> OnPointerClickedEvent;
    }
}
