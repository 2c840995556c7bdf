// Stand-in for Unity's UnityEngine.UIElements.CustomStyleResolvedEvent (UI Toolkit): sent when custom USS properties are resolved.
namespace UnityEngine.UIElements
{
    public class CustomStyleResolvedEvent : EventBase<CustomStyleResolvedEvent>
    {
        public CustomStyleResolvedEvent()
        {
            bubbles = false;
            tricklesDown = false;
        }

        public ICustomStyle customStyle => (target as VisualElement)?.customStyle;
    }
}
