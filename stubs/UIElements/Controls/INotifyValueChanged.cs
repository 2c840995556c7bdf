// Stand-in for Unity's UnityEngine.UIElements.INotifyValueChanged (UI Toolkit): an element with a value that reports changes.
namespace UnityEngine.UIElements
{
    public interface INotifyValueChanged<T>
    {
        T value { get; set; }
        void SetValueWithoutNotify(T newValue);
    }
}
