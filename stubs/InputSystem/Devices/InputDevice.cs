// Stand-in for Unity's UnityEngine.InputSystem.InputDevice (Input System): an input device and its controls.
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class InputDevice
    {
        private readonly List<InputControl> m_Controls = new List<InputControl>();

        public InputDevice()
        {
            name = GetType().Name;
        }

        public string name { get; internal set; }
        public string displayName => name;
        public int deviceId { get; internal set; }
        public bool added { get; internal set; }
        public bool enabled { get; internal set; } = true;
        public IReadOnlyList<InputControl> allControls => m_Controls;
        public double lastUpdateTime { get; internal set; }

        protected TControl AddControl<TControl>(TControl control) where TControl : InputControl
        {
            control.device = this;
            m_Controls.Add(control);
            return control;
        }

        public virtual void MakeCurrent() { }

        internal virtual void OnRemoved() { }

        public override string ToString() => name;
    }
}
