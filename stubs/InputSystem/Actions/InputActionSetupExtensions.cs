// Stand-in for Unity's UnityEngine.InputSystem.InputActionSetupExtensions (Input System): building actions and bindings in code.
namespace UnityEngine.InputSystem
{
    public static class InputActionSetupExtensions
    {
        public struct BindingSyntax
        {
            private readonly InputAction m_Action;
            private readonly int m_Index;

            internal BindingSyntax(InputAction action, int index)
            {
                m_Action = action;
                m_Index = index;
            }

            public bool valid => m_Action != null && m_Index >= 0 && m_Index < m_Action.bindingList.Count;

            public InputBinding binding => m_Action.bindingList[m_Index];

            public BindingSyntax WithPath(string path)
            {
                InputBinding b = m_Action.bindingList[m_Index];
                b.path = path;
                m_Action.bindingList[m_Index] = b;
                return this;
            }

            public BindingSyntax WithGroup(string group)
            {
                InputBinding b = m_Action.bindingList[m_Index];
                b.groups = string.IsNullOrEmpty(b.groups) ? group : b.groups + InputBinding.Separator + group;
                m_Action.bindingList[m_Index] = b;
                return this;
            }
        }

        public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = default, string binding = null, string interactions = null, string processors = null, string groups = null, string expectedControlLayout = null)
        {
            // The groups argument is ignored here; Unity puts it on the binding it creates from
            // the binding argument.
            var action = new InputAction(name, type, binding, interactions, processors, expectedControlLayout);
            map.AddActionInternal(action);
            return action;
        }

        public static InputActionMap AddActionMap(this InputActionAsset asset, string name)
        {
            var map = new InputActionMap(name);
            asset.AddActionMapInternal(map);
            return map;
        }
    }
}
