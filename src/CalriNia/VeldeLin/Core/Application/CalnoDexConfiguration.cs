/*
 * An editor-created asset that gathers the configuration objects for the CalnoDex services: seven
 * mandatory configurations, returned exactly as assigned, and six optional services, each paired
 * with an enable toggle. Consumers read the getters. For an optional service, they should check
 * the matching Is...Enabled property before using its configuration, because that property
 * combines the toggle with the presence of a configuration and of its implementation. All setters
 * are private, so the values come from the serialized asset. The Header, Space and Tooltip
 * attributes only shape the inspector layout.
 */
namespace CalriNia.VeldeLin.Core.Application
{
    using CalriNia.VeldeLin.Core.Services;
    using UnityEngine;

    /// <summary>
    /// Holds the most important settings like Services. Other, non application dependent Settings (Like MRTKs spatial awareness settings) are private in the
    /// ApplicationConfigurationContainer
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/CalnoDex/Application Configuration/Service Configuration", fileName = "CalnoDexConfiguration", order = 0)]
    public class CalnoDexConfiguration : ScriptableObject
    {
        /// <summary>
        /// Exposed through InitializeOnAwake; this class only stores the choice and does not act on
        /// it.
        /// </summary>
        [Header("Initialization")]
        [SerializeField]
        [Tooltip("Set this option to start the CalnoDex automatically on startup.")]
        private bool _initializeOnAwake;

        /// <summary>
        /// The mandatory configurations have no toggle and are not checked here. An unassigned slot
        /// reads back from its getter as a missing reference.
        /// </summary>
        [Header("Mandatory App Services")]
        [SerializeField]
        [Tooltip("Configuration of the Platform Provider used by the CalnoDex.")]
        private BaseCalriNiaPlatformProviderConfiguration _platformProviderConfiguration;

        [SerializeField]
        [Tooltip("Configuration of the Application Settings Provider used by the CalnoDex.")]
        private BaseVeldeLinSettingsProviderConfiguration _applicationSettingsProviderConfiguration;

        [Tooltip("Configuration of the User Management Service used by the CalnoDex.")]
        [SerializeField]
        private BaseCalriNiaUserManagementServiceConfiguration _userManagementServiceConfiguration;

        [SerializeField]
        [Tooltip("Configuration of the App World Service used by the CalnoDex.")]
        private BaseVeldeLinWorldServiceConfiguration _appWorldServiceConfiguration;

        [SerializeField]
        [Tooltip("Configuration of the Input Service used by the CalnoDex.")]
        private BaseCalriNiaInputServiceConfiguration _inputServiceConfiguration;

        [Tooltip("Configuration of the Spatial Awareness Service used by the CalnoDex.")]
        [SerializeField]
        private BaseCalriNiaSpatialAwarenessServiceConfiguration _spatialAwarenessServiceConfiguration;

        [Tooltip("Configuration of the Notification Service used by the CalnoDex.")]
        [SerializeField]
        private BaseCalriNiaNotificationServiceConfiguration _notificationServiceConfiguration;

        /// <summary>
        /// Each optional service below is a pair of a bool toggle and a configuration asset. The
        /// toggle alone does not enable the service; see the Is...Enabled properties.
        /// </summary>
        [Space(10)]
        [Header("Optional App Services")]
        [Tooltip("Enable the User Actions History Service used by the CalnoDex.")]
        [SerializeField]
        private bool _enableUserActionsHistoryService;

        [Tooltip("Configuration of the User Actions History Service used by the CalnoDex.")]
        [SerializeField]
        private BaseCalriNiaUserActionsHistoryServiceConfiguration _userActionsHistoryServiceConfiguration;
        
        [Tooltip("Enable the Multi-User Service used by the CalnoDex.")]
        [Space(10)]
        [SerializeField]
        private bool _enableMultiUserService;

        [SerializeField]
        [Tooltip("Configuration of the Multi-User Service used by the CalnoDex.")]
        private BaseCalriNiaMultiUserServiceConfiguration _multiUserServiceConfiguration;

        [Tooltip("Enable the General Import Service used by the CalnoDex.")]
        [Space(10)]
        [SerializeField]
        private bool _enableGeneralImportService;

        [SerializeField]
        [Tooltip("Configuration of the CAD Import Service used by the CalnoDex.")]
        private BaseCalriNiaGeneralImportServiceConfiguration _generalImportServiceConfiguration;

        [Space(10)]
        [SerializeField]
        [Tooltip("Enable the General Cloud Service used by the CalnoDex.")]
        private bool _enableGeneralCloudService;

        [Tooltip("Configuration of the Cloud IO Service used by the CalnoDex.")]
        [SerializeField]
        private BaseCalriNiaGeneralCloudServiceConfiguration _generalCloudServiceConfiguration;

        [Tooltip("Enable the Object Interaction Service used by the CalnoDex.")] 
        [SerializeField]
        [Space(10)]
        private bool _enableObjectInteractionService;
        
        [Tooltip("Configuration of the Object Interaction Service used by the CalnoDex.")]
        [SerializeField]
        private BaseCalriNiaObjectInteractionServiceConfiguration _objectInteractionServiceConfiguration;

        [Space(10)]
        [SerializeField]
        [Tooltip("Enable the Hierarchy Service used by the CalnoDex.")]
        private bool _enableHierarchyService;

        [Tooltip("Configuration of the Hierarchy Service used by the CalnoDex.")]
        [SerializeField]
        private BaseCalriNiaHierarchyServiceConfiguration _hierarchyServiceConfiguration;

        [Space(10)]
        [SerializeField]
        [Tooltip("Enable the Metadata Provider Service used by the CalnoDex.")]
        private bool _enableMetadataService;

        [SerializeField]
        [Tooltip("Configuration of the Metadata Service used by the CalnoDex.")]
        private BaseCalriNiaMetadataServiceConfiguration _metadataServiceConfiguration;

        #region Properties
        
        /// <summary>
        /// The private setters here and below can only be called from inside this class; inspector
        /// edits write directly to the serialized fields.
        /// </summary>
        public bool InitializeOnAwake
        {
            get => _initializeOnAwake;
            private set => _initializeOnAwake = value;
        }

        /// <summary>
        /// The mandatory getters return the field without any check, so callers receive whatever
        /// was assigned, including nothing.
        /// </summary>
        public BaseCalriNiaPlatformProviderConfiguration PlatformProviderConfiguration
        {
            get => _platformProviderConfiguration;
            private set => _platformProviderConfiguration = value;
        }

        public BaseVeldeLinSettingsProviderConfiguration ApplicationSettingsProviderConfiguration
        {
            get => _applicationSettingsProviderConfiguration;
            private set => _applicationSettingsProviderConfiguration = value;
        }

        public BaseCalriNiaUserManagementServiceConfiguration UserManagementServiceConfiguration
        {
            get => _userManagementServiceConfiguration;
            private set => _userManagementServiceConfiguration = value;
        }

        public BaseVeldeLinWorldServiceConfiguration AppWorldServiceConfiguration
        {
            get => _appWorldServiceConfiguration;
            private set => _appWorldServiceConfiguration = value;
        }

        public BaseCalriNiaInputServiceConfiguration InputServiceConfiguration
        {
            get => _inputServiceConfiguration;
            private set => _inputServiceConfiguration = value;
        }

        public BaseCalriNiaSpatialAwarenessServiceConfiguration SpatialAwarenessServiceConfiguration
        {
            get => _spatialAwarenessServiceConfiguration;
            private set => _spatialAwarenessServiceConfiguration = value;
        }

        public BaseCalriNiaNotificationServiceConfiguration NotificationServiceConfiguration
        {
            get => _notificationServiceConfiguration;
            private set => _notificationServiceConfiguration = value;
        }

        /// <summary>
        /// True only when all three conditions hold: the configuration asset exists (Unity's bool
        /// conversion also treats a destroyed asset as absent), it names a non-null implementation,
        /// and the toggle is on. The &amp;&amp; operators short-circuit, so the implementation is
        /// never read from a missing configuration. Example: toggle on with no configuration
        /// assigned gives false, so the service is treated as off.
        /// </summary>
        public bool IsUserActionsHistoryServiceEnabled
        {
            get => _userActionsHistoryServiceConfiguration
                       && _userActionsHistoryServiceConfiguration.UserActionsHistoryServiceImplementation != null
                       && _enableUserActionsHistoryService;
            // The setter writes only the toggle, so setting true can still read back false when
            // the configuration or implementation is missing.
            private set => _enableUserActionsHistoryService = value;
        }

        /// <summary>
        /// Returned even when the service is disabled; check IsUserActionsHistoryServiceEnabled
        /// before using it.
        /// </summary>
        public BaseCalriNiaUserActionsHistoryServiceConfiguration UserActionsHistoryServiceConfiguration
        {
            get => _userActionsHistoryServiceConfiguration;
            private set => _userActionsHistoryServiceConfiguration = value;
        }
        
        /// <summary>
        /// The same three-part check as the user actions history service, applied to the multi-user
        /// configuration and its implementation.
        /// </summary>
        public bool IsMultiUserServiceEnabled
        {
            get => _multiUserServiceConfiguration && _multiUserServiceConfiguration.MultiUserServiceImplementation != null && _enableMultiUserService;
            private set => _enableMultiUserService = value;

        }

        public BaseCalriNiaMultiUserServiceConfiguration MultiUserServiceConfiguration
        {
            get => _multiUserServiceConfiguration;
            private set => _multiUserServiceConfiguration = value;
        }

        /// <summary>
        /// The same rule for general import: the configuration is present, its implementation is
        /// set and the toggle is on.
        /// </summary>
        public bool IsGeneralImportServiceEnabled
        {
            get => _generalImportServiceConfiguration
                       && _generalImportServiceConfiguration.GeneralImportServiceImplementation != null
                       && _enableGeneralImportService;
            private set => _enableGeneralImportService = value;
        }

        public BaseCalriNiaGeneralImportServiceConfiguration GeneralImportServiceConfiguration
        {
            get => _generalImportServiceConfiguration;
            private set => _generalImportServiceConfiguration = value;
        }

        /// <summary>
        /// The same three-condition check for the general cloud service.
        /// </summary>
        public bool IsGeneralCloudServiceEnabled
        {
            get => _generalCloudServiceConfiguration && _generalCloudServiceConfiguration.GeneralCloudServiceImplementation != null && _enableGeneralCloudService;
            private set => _enableGeneralCloudService = value;
        }

        public BaseCalriNiaGeneralCloudServiceConfiguration GeneralCloudServiceConfiguration
        {
            get => _generalCloudServiceConfiguration;
            private set => _generalCloudServiceConfiguration = value;
        }

        /// <summary>
        /// The same three-condition check for object interaction.
        /// </summary>
        public bool IsObjectInteractionServiceEnabled
        {
            get => _objectInteractionServiceConfiguration
                   && _objectInteractionServiceConfiguration.ObjectInteractionServiceImplementation != null
                   && _enableObjectInteractionService;
            private set => _enableObjectInteractionService = value;
        }

        public BaseCalriNiaObjectInteractionServiceConfiguration ObjectInteractionServiceConfiguration
        {
            get => _objectInteractionServiceConfiguration;
            private set => _objectInteractionServiceConfiguration = value;
        }

        /// <summary>
        /// The same three-condition check for the hierarchy service.
        /// </summary>
        public bool IsHierarchyServiceEnabled
        {
            get => _hierarchyServiceConfiguration
                   && _hierarchyServiceConfiguration.HierarchyServiceImplementation != null
                   && _enableHierarchyService;
            private set => _enableHierarchyService = value;
        }

        public BaseCalriNiaHierarchyServiceConfiguration HierarchyServiceConfiguration
        {
            get => _hierarchyServiceConfiguration;
            private set => _hierarchyServiceConfiguration = value;
        }

        /// <summary>
        /// The same three-condition check for metadata; as with the others, the setter changes only
        /// the toggle.
        /// </summary>
        public bool IsMetadataServiceEnabled
        {
            get => _metadataServiceConfiguration && _metadataServiceConfiguration.MetadataServiceImplementation != null && _enableMetadataService;
            private set => _enableMetadataService = value;
        }

        public BaseCalriNiaMetadataServiceConfiguration MetadataServiceConfiguration
        {
            get => _metadataServiceConfiguration;
            private set => _metadataServiceConfiguration = value;
        }
        #endregion Properties
    }
}
