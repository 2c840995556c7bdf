// Stand-in for Unity's UnityEngine.UIElements.GeometryChangedEvent (UI Toolkit): sent when an element's layout rect changes; the stand-in has no layout engine, so it is sent when the host or code changes the rect.
namespace UnityEngine.UIElements
{
    public class GeometryChangedEvent : EventBase<GeometryChangedEvent>
    {
        public Rect oldRect { get; private set; }
        public Rect newRect { get; private set; }
        public int layoutPass { get; private set; }

        public GeometryChangedEvent()
        {
            bubbles = false;
            tricklesDown = false;
        }

        public static GeometryChangedEvent GetPooled(Rect oldRect, Rect newRect)
        {
            GeometryChangedEvent e = GetPooled();
            e.oldRect = oldRect;
            e.newRect = newRect;
            return e;
        }
    }
}
