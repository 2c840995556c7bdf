// Stand-in for Unity's UnityEngine.UIElements.IManipulator (UI Toolkit): something attached to an element that handles its events.
namespace UnityEngine.UIElements
{
    public interface IManipulator
    {
        VisualElement target { get; set; }
    }
}
