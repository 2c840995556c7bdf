// Stand-in for Unity's UnityEngine.UIElements.IBindable (UI Toolkit): an element with a binding path.
namespace UnityEngine.UIElements
{
    public interface IBindable
    {
        IBinding binding { get; set; }
        string bindingPath { get; set; }
    }
}
