// Stand-in for Unity's UnityEngine.UIElements.CustomStyleProperty (UI Toolkit): the name of a custom USS property (must start with "--").
using System;

namespace UnityEngine.UIElements
{
    public struct CustomStyleProperty<T> : IEquatable<CustomStyleProperty<T>>
    {
        public CustomStyleProperty(string propertyName)
        {
            if (!string.IsNullOrEmpty(propertyName) && !propertyName.StartsWith("--", StringComparison.Ordinal))
                throw new ArgumentException("Custom style property \"" + propertyName + "\" must start with \"--\" prefix.");
            name = propertyName;
        }

        public string name { get; private set; }

        public static bool operator ==(CustomStyleProperty<T> a, CustomStyleProperty<T> b) => a.name == b.name;
        public static bool operator !=(CustomStyleProperty<T> a, CustomStyleProperty<T> b) => a.name != b.name;
        public bool Equals(CustomStyleProperty<T> other) => name == other.name;
        public override bool Equals(object obj) => obj is CustomStyleProperty<T> other && Equals(other);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
    }
}
