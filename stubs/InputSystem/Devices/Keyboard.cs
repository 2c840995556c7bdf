// Stand-in for Unity's UnityEngine.InputSystem.Keyboard (Input System): the keyboard: one control per key.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class Keyboard : InputDevice
    {
        private readonly Dictionary<Key, KeyControl> m_Keys = new Dictionary<Key, KeyControl>();

        public Keyboard()
        {
            // Each KeyControl takes Key.ToString() as its name, so paths read like
            // /Keyboard/LeftShift; Unity's Keyboard names its key controls in lower camel case, as
            // in /Keyboard/leftShift.
            foreach (Key key in Enum.GetValues(typeof(Key)))
            {
                if (key != Key.None && !m_Keys.ContainsKey(key))
                    m_Keys[key] = AddControl(new KeyControl(key));
            }
        }

        public static Keyboard current { get; private set; }

        public KeyControl this[Key key] => m_Keys.TryGetValue(key, out KeyControl k) ? k : throw new ArgumentOutOfRangeException(nameof(key));

        public bool anyKeyPressed
        {
            get
            {
                foreach (KeyControl k in m_Keys.Values)
                {
                    if (k.isPressed)
                        return true;
                }
                return false;
            }
        }

        public KeyControl spaceKey => this[Key.Space];
        public KeyControl enterKey => this[Key.Enter];
        public KeyControl escapeKey => this[Key.Escape];
        public KeyControl tabKey => this[Key.Tab];
        public KeyControl backspaceKey => this[Key.Backspace];
        public KeyControl deleteKey => this[Key.Delete];
        public KeyControl leftShiftKey => this[Key.LeftShift];
        public KeyControl rightShiftKey => this[Key.RightShift];
        public KeyControl leftCtrlKey => this[Key.LeftCtrl];
        public KeyControl rightCtrlKey => this[Key.RightCtrl];
        public KeyControl leftAltKey => this[Key.LeftAlt];
        public KeyControl rightAltKey => this[Key.RightAlt];

        public override void MakeCurrent()
        {
            base.MakeCurrent();
            current = this;
        }

        internal override void OnRemoved()
        {
            if (current == this)
                current = null;
        }
    }
}
