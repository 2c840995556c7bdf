// Stand-in for Unity's UnityEngine.UIElements.PointerManipulator (UI Toolkit): a manipulator started by a pointer button matching one of its activators.
namespace UnityEngine.UIElements
{
    public abstract class PointerManipulator : MouseManipulator
    {
        private int m_CurrentPointerId;

        protected bool CanStartManipulation(IPointerEvent e)
        {
            foreach (ManipulatorActivationFilter activator in activators)
            {
                if (activator.Matches(e))
                {
                    m_CurrentPointerId = e.pointerId;
                    return true;
                }
            }
            return false;
        }

        protected bool CanStopManipulation(IPointerEvent e)
        {
            return e != null && e.pointerId == m_CurrentPointerId;
        }
    }
}
