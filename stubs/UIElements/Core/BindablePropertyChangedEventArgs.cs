// Stand-in for Unity's UnityEngine.UIElements.BindablePropertyChangedEventArgs (UI Toolkit): which bindable property of an element changed.
namespace UnityEngine.UIElements
{
    public readonly struct BindablePropertyChangedEventArgs
    {
        public BindablePropertyChangedEventArgs(in BindingId propertyName)
        {
            this.propertyName = propertyName;
        }

        public BindingId propertyName { get; }
    }
}
