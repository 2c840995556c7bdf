using UnityEngine.EventSystems;

namespace _Absorber.Core.Maps.Locatable
{
    /// <summary>
    /// A map object that the EventSystem can select, press, click and drag: the pointer and
    /// selection handler interfaces that map locatables, geometry entries and plain pointer
    /// handlers take together.
    /// </summary>
    public interface IInteractablePointerHandler : IPointerDownHandler, IPointerClickHandler, IBeginDragHandler,
        IDragHandler, IEndDragHandler, ISelectHandler, IDeselectHandler
    {
    }
}
