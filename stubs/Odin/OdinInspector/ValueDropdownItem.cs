// Stand-in for Odin Inspector's Sirenix.OdinInspector.ValueDropdownItem<T>: one named dropdown value.
namespace Sirenix.OdinInspector
{
    public struct ValueDropdownItem<T>
    {
        public string Text;
        public T Value;

        public ValueDropdownItem(string text, T value)
        {
            Text = text;
            Value = value;
        }

        public string GetText() => Text;

        public object GetValue() => Value;

        public override string ToString() => Text ?? Value?.ToString() ?? "";
    }
}
