// Stand-in for Unity's UnityEngine.InputSystem.InputActionReference (Input System): an asset pointing at one action of an action asset.
using System;

namespace UnityEngine.InputSystem
{
    public class InputActionReference : ScriptableObject
    {
        private InputAction m_Action;

        public InputActionAsset asset => m_Action?.actionMap?.asset;

        public InputAction action => m_Action;

        public void Set(InputAction action)
        {
            m_Action = action;
            name = action?.ToString();
        }

        public void Set(InputActionAsset asset, string mapName, string actionName)
        {
            if (asset == null)
                throw new ArgumentNullException(nameof(asset));
            InputActionMap map = asset.FindActionMap(mapName, true);
            Set(map.FindAction(actionName, true));
        }

        public static InputActionReference Create(InputAction action)
        {
            InputActionReference reference = CreateInstance<InputActionReference>();
            reference.Set(action);
            return reference;
        }

        public static implicit operator InputAction(InputActionReference reference) => reference?.action;

        public InputAction ToInputAction() => action;

        public override string ToString() => m_Action != null ? m_Action.ToString() : base.ToString();
    }
}
