// Stand-in for Unity's UnityEngine.InputSystem.InputControlScheme (Input System): a named group of device requirements for bindings.
using System;

namespace UnityEngine.InputSystem
{
    [Serializable]
    public struct InputControlScheme : IEquatable<InputControlScheme>
    {
        /// <summary>
        /// Keeps only a name and a binding group, without the device requirements that Unity's
        /// schemes carry.
        /// </summary>
        public InputControlScheme(string name, string bindingGroup = null)
        {
            this.name = name;
            this.bindingGroup = bindingGroup ?? name;
        }

        public string name { get; }
        public string bindingGroup { get; set; }

        public bool Equals(InputControlScheme other) => name == other.name && bindingGroup == other.bindingGroup;
        public override bool Equals(object obj) => obj is InputControlScheme other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(name, bindingGroup);
    }
}
