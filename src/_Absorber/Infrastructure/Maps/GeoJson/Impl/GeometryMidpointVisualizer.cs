/*
 * A draggable midpoint handle that, once the base class has started a drag, raises OnDragged with
 * itself and the pointer event.
 */
using _Absorber.Infrastructure.Maps.GeoJson.Abstract;
using UnityEngine;
using UnityEngine.EventSystems;

namespace _Absorber.Infrastructure.Maps.GeoJson.Impl
{
    [AbsLog]
    public class GeometryMidpointVisualizer : StaticGeometryNodeVisualizer
    {
        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);
            OnDragged?.Invoke(this, eventData);
        }
    }
}
