// Stand-in for Unity's UnityEngine.UIElements.IPanel (UI Toolkit): a root of an element tree, with focus.
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public interface IPanel
    {
        VisualElement visualTree { get; }
        EventDispatcher dispatcher { get; }
        ContextType contextType { get; }
        FocusController focusController { get; }
        VisualElement Pick(Vector2 point);
        VisualElement PickAll(Vector2 point, List<VisualElement> picked);
        bool isDirty { get; }
    }
}
