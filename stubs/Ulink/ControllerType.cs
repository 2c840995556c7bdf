// Stand-in for Ulink's Ulink.Runtime.ControllerType (UI Toolkit controller binding library): a serialisable reference to a controller class by its type name.
using System;
using System.Linq;
using UnityEngine;

namespace Ulink.Runtime
{
    [Serializable]
    public struct ControllerType : IEquatable<ControllerType>
    {
        public static readonly ControllerType Empty = default;

        [SerializeField] private string typeName;

        [NonSerialized] private Type _type;

        public ControllerType(Type type)
        {
            typeName = type?.AssemblyQualifiedName;
            _type = type;
        }

        public ControllerType(string typeName)
        {
            this.typeName = typeName;
            _type = null;
        }

        public string TypeName => typeName;

        /// <summary>The controller class, found by assembly-qualified or full name; null when empty or unknown.</summary>
        public Type Type => _type ??= Resolve(typeName);

        private static Type Resolve(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var type = Type.GetType(name, false);
            if (type != null) return type;
            return AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(name, false))
                .FirstOrDefault(t => t != null);
        }

        public bool Equals(ControllerType other) => string.Equals(typeName, other.typeName, StringComparison.Ordinal);
        public override bool Equals(object obj) => obj is ControllerType other && Equals(other);
        public override int GetHashCode() => typeName?.GetHashCode() ?? 0;
        public override string ToString() => typeName ?? string.Empty;
    }
}
