// Stand-in helper for Unity's UnityEngine.UIElements pointer/mouse events (UI Toolkit): recomputes local positions for each element on the propagation path.
namespace UnityEngine.UIElements
{
    internal interface ILocalPositionEvent
    {
        void ToLocal(VisualElement element);
    }
}
