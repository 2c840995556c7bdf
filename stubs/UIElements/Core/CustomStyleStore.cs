// Stand-in for Unity's UnityEngine.UIElements.CustomStyleStore (UI Toolkit): custom USS values of an element; empty unless the host or tests set values, as no style sheet is parsed.
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public sealed class CustomStyleStore : ICustomStyle
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void Set<T>(CustomStyleProperty<T> property, T value) => _values[property.name] = value;

        private bool Get<T>(string name, out T value)
        {
            if (name != null && _values.TryGetValue(name, out object o) && o is T t)
            {
                value = t;
                return true;
            }
            value = default;
            return false;
        }

        public bool TryGetValue(CustomStyleProperty<float> property, out float value) => Get(property.name, out value);
        public bool TryGetValue(CustomStyleProperty<int> property, out int value) => Get(property.name, out value);
        public bool TryGetValue(CustomStyleProperty<bool> property, out bool value) => Get(property.name, out value);
        public bool TryGetValue(CustomStyleProperty<Color> property, out Color value) => Get(property.name, out value);
        public bool TryGetValue(CustomStyleProperty<Texture2D> property, out Texture2D value) => Get(property.name, out value);
        public bool TryGetValue(CustomStyleProperty<Sprite> property, out Sprite value) => Get(property.name, out value);
        public bool TryGetValue(CustomStyleProperty<VectorImage> property, out VectorImage value) => Get(property.name, out value);
        public bool TryGetValue(CustomStyleProperty<string> property, out string value) => Get(property.name, out value);
    }
}
