// Stand-in for Unity's UnityEngine.UIElements.MouseManipulator (UI Toolkit): a manipulator started by a mouse button matching one of its activators.
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public abstract class MouseManipulator : Manipulator
    {
        private ManipulatorActivationFilter m_currentActivator;

        public List<ManipulatorActivationFilter> activators { get; private set; } = new List<ManipulatorActivationFilter>();

        protected bool CanStartManipulation(IMouseEvent e)
        {
            foreach (ManipulatorActivationFilter activator in activators)
            {
                if (activator.Matches(e))
                {
                    m_currentActivator = activator;
                    return true;
                }
            }
            return false;
        }

        protected bool CanStopManipulation(IMouseEvent e)
        {
            return e != null && e.button == (int)m_currentActivator.button;
        }
    }
}
