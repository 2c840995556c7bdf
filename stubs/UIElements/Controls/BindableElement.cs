// Stand-in for Unity's UnityEngine.UIElements.BindableElement (UI Toolkit): an element that can be bound to a serialized property path.
namespace UnityEngine.UIElements
{
    public class BindableElement : VisualElement, IBindable
    {
        public IBinding binding { get; set; }

        public string bindingPath { get; set; }
    }
}
