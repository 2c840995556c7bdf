// Stand-in for Unity's UnityEngine.InputSystem.InputBinding (Input System): a binding of an action to a control path.
using System;

namespace UnityEngine.InputSystem
{
    [Serializable]
    public struct InputBinding : IEquatable<InputBinding>
    {
        public const char Separator = ';';

        public InputBinding(string path, string action = null, string groups = null, string processors = null, string interactions = null, string name = null)
        {
            this.path = path;
            this.action = action;
            this.groups = groups;
            this.processors = processors;
            this.interactions = interactions;
            this.name = name;
            id = Guid.NewGuid();
            isComposite = false;
            isPartOfComposite = false;
            overridePath = null;
        }

        public string name { get; set; }
        public Guid id { get; set; }
        public string path { get; set; }
        public string overridePath { get; set; }
        public string effectivePath => overridePath ?? path;
        public string interactions { get; set; }
        public string processors { get; set; }
        public string groups { get; set; }
        public string action { get; set; }
        public bool isComposite { get; set; }
        public bool isPartOfComposite { get; set; }

        public static InputBinding MaskByGroup(string group) => new InputBinding { groups = group };

        /// <summary>
        /// Compares the raw path, not overridePath, with case-sensitive string equality; Unity's
        /// InputBinding compares the effective path, interactions and processors, and it ignores
        /// case.
        /// </summary>
        public bool Equals(InputBinding other) => path == other.path && action == other.action && groups == other.groups && interactions == other.interactions && processors == other.processors;
        public override bool Equals(object obj) => obj is InputBinding other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(path, action, groups, interactions, processors);
        public override string ToString() => $"{action}:{path}";
    }
}
