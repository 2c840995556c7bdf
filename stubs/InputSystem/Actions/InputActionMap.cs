// Stand-in for Unity's UnityEngine.InputSystem.InputActionMap (Input System): a named group of actions enabled and disabled together.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public sealed class InputActionMap : IInputActionCollection2, IDisposable
    {
        private readonly List<InputAction> m_Actions = new List<InputAction>();

        public event Action<InputAction.CallbackContext> actionTriggered;

        public InputActionMap() : this(null) { }

        public InputActionMap(string name)
        {
            this.name = name;
            id = Guid.NewGuid();
        }

        public string name { get; internal set; }
        public Guid id { get; internal set; }
        public InputActionAsset asset { get; internal set; }
        public bool enabled { get; private set; }
        public ReadOnlyArray<InputAction> actions => new ReadOnlyArray<InputAction>(m_Actions.ToArray());
        /// <summary>
        /// This and devices are only stored here; Unity applies the mask and the device list when
        /// it resolves this map's bindings.
        /// </summary>
        public InputBinding? bindingMask { get; set; }
        public ReadOnlyArray<InputDevice>? devices { get; set; }
        public ReadOnlyArray<InputControlScheme> controlSchemes => asset != null ? asset.controlSchemes : default;

        public IEnumerable<InputBinding> bindings
        {
            get
            {
                foreach (InputAction a in m_Actions)
                {
                    foreach (InputBinding b in a.bindings)
                        yield return b;
                }
            }
        }

        public InputAction this[string actionNameOrId] => FindAction(actionNameOrId, true);

        internal void AddActionInternal(InputAction action)
        {
            if (FindAction(action.name) != null)
                throw new InvalidOperationException($"Cannot add action with duplicate name '{action.name}' to set '{name}'");
            action.actionMap = this;
            m_Actions.Add(action);
            // An enabled map takes the new action and enables it here, while Unity's AddAction
            // throws InvalidOperationException for a map that is enabled.
            if (enabled)
                action.Enable();
        }

        internal void RaiseTriggered(InputAction.CallbackContext ctx) => actionTriggered?.Invoke(ctx);

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            if (actionNameOrId == null)
                throw new ArgumentNullException(nameof(actionNameOrId));
            string key = actionNameOrId.Trim('{', '}');
            foreach (InputAction a in m_Actions)
            {
                if (string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase) || a.id.ToString() == key)
                    return a;
            }
            if (throwIfNotFound)
                throw new ArgumentException($"No action '{actionNameOrId}' in '{this}'", nameof(actionNameOrId));
            return null;
        }

        public int FindBinding(InputBinding mask, out InputAction action)
        {
            int index = 0;
            foreach (InputAction a in m_Actions)
            {
                foreach (InputBinding b in a.bindings)
                {
                    // Groups match by substring here, so a mask group "Pad" also hits "Gamepad";
                    // Unity splits the binding's groups at the separator and compares whole group
                    // names.
                    if ((mask.path == null || mask.path == b.path) && (mask.groups == null || (b.groups ?? string.Empty).Contains(mask.groups)))
                    {
                        action = a;
                        return index;
                    }
                    index++;
                }
            }
            action = null;
            return -1;
        }

        public bool Contains(InputAction action) => action != null && action.actionMap == this;

        public void Enable()
        {
            enabled = true;
            foreach (InputAction a in m_Actions)
                a.Enable();
        }

        public void Disable()
        {
            foreach (InputAction a in m_Actions)
                a.Disable();
            enabled = false;
        }

        public void Dispose() => Disable();

        public IEnumerator<InputAction> GetEnumerator() => m_Actions.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => asset != null ? $"{asset.name}:{name}" : name ?? "<Unnamed Action Map>";
    }
}
