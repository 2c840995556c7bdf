// Stand-in for Unity's UnityEngine.UIElements.Manipulator (UI Toolkit): base of manipulators: registers its callbacks when given a target.
namespace UnityEngine.UIElements
{
    public abstract class Manipulator : IManipulator
    {
        private VisualElement m_Target;

        protected abstract void RegisterCallbacksOnTarget();

        protected abstract void UnregisterCallbacksFromTarget();

        public VisualElement target
        {
            get => m_Target;
            set
            {
                if (m_Target != null)
                    UnregisterCallbacksFromTarget();
                m_Target = value;
                if (m_Target != null)
                    RegisterCallbacksOnTarget();
            }
        }
    }
}
