// Stand-in for Unity's UnityEngine.XR.Management.XRGeneralSettings: the project's XR settings with the manager of the loaders.
namespace UnityEngine.XR.Management
{
    public class XRGeneralSettings : ScriptableObject
    {
        private static XRGeneralSettings s_RuntimeSettingsInstance;

        [SerializeField]
        private XRManagerSettings m_LoaderManagerInstance;

        public static XRGeneralSettings Instance
        {
            get
            {
                // Instance and Manager create an empty object when none exists here, while in XR
                // Management they can be null.
                if (s_RuntimeSettingsInstance == null)
                {
                    s_RuntimeSettingsInstance = CreateInstance<XRGeneralSettings>();
                }

                return s_RuntimeSettingsInstance;
            }
        }

        public XRManagerSettings Manager
        {
            get
            {
                if (m_LoaderManagerInstance == null)
                {
                    m_LoaderManagerInstance = CreateInstance<XRManagerSettings>();
                }

                return m_LoaderManagerInstance;
            }
            set => m_LoaderManagerInstance = value;
        }

        protected virtual void Awake()
        {
            if (s_RuntimeSettingsInstance == null)
            {
                s_RuntimeSettingsInstance = this;
            }
        }
    }
}
