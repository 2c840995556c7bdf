// Stand-in for Unity's UnityEngine.Behaviour (core module): a component that can be enabled or disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Lifecycle.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => !m_Destroyed && m_Enabled && gameObject != null && gameObject.activeInHierarchy;
    }
}
