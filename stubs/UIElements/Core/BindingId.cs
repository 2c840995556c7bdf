// Stand-in for Unity's UnityEngine.UIElements.BindingId (UI Toolkit): identifies a bindable property of an element by name.
using System;

namespace UnityEngine.UIElements
{
    public readonly struct BindingId : IEquatable<BindingId>
    {
        public static readonly BindingId Invalid = default;

        private readonly string _path;

        public BindingId(string path)
        {
            _path = path;
        }

        public static implicit operator BindingId(string name) => new BindingId(name);
        public static implicit operator string(BindingId vep) => vep._path;

        public static bool operator ==(BindingId lhs, BindingId rhs) => lhs.Equals(rhs);
        public static bool operator !=(BindingId lhs, BindingId rhs) => !lhs.Equals(rhs);
        public bool Equals(BindingId other) => string.Equals(_path, other._path, StringComparison.Ordinal);
        public override bool Equals(object obj) => obj is BindingId other && Equals(other);
        public override int GetHashCode() => _path?.GetHashCode() ?? 0;
        public override string ToString() => _path ?? string.Empty;
    }
}
