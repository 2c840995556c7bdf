using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.Services.MultiUser;
using Microsoft.MixedReality.Toolkit;
using Microsoft.Win32;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;
using Debug = UnityEngine.Debug;
using DeviceModel = CalriNia.VeldeLin.Definitions.PlatformProvider.DeviceModel;
using FPSTimer = CalriNia.VeldeLin.Utilities.CoroutineUtils.FPSTimer;

namespace CalriNia.VeldeLin.Core.Application
{
    /// <summary>
    ///     Contains an instance of the CalnoDex.
    /// </summary>
    [DisallowMultipleComponent]
    public class CalnoDex : MonoBehaviour
    {
        #region ISarSpecific

        /// <summary>
        /// Is this Application running with Isar?
        /// </summary>
        /// <remarks>
        /// Is relevant for finding scene root.
        /// </remarks>
        public static IsarUsageType IsarUsage { get; private set; } = IsarUsageType.None;
        
        /// <summary>
        /// Each member is a single bit (1, 2, 4), and detection accepts exactly one of them, never
        /// a combination.
        /// </summary>
        public enum IsarUsageType
        {
            /// <summary>
            /// This app is not running with ISAR
            /// </summary>
            None = 0b_0000_0001,
            /// <summary>
            /// The User has to import Isar Packages
            /// </summary>
            OnPremise = 0b_0000_0010,
            /// <summary>
            /// Isar packages will be streamed to the Device
            /// </summary>
            Cloud = 0b_0000_0100,
            /// <summary>
            /// The app runs as a server instance (e.g. in the cloud)
            /// </summary>
            Server = 8,
            /// <summary>
            /// A spectator of a cloud session
            /// </summary>
            CloudSpectator = 16,
            /// <summary>
            /// A spectator of an ISAR stream
            /// </summary>
            IsarSpectator = 32,
            /// <summary>
            /// ISAR is streamed over the network
            /// </summary>
            IsarOverNetwork = 64,
            /// <summary>
            /// Mono XR mode
            /// </summary>
            MonoXr = 128,
            /// <summary>
            /// The Pro edition
            /// </summary>
            Pro = 256,
            /// <summary>
            /// The Standard edition
            /// </summary>
            Standard = 512,
            /// <summary>
            /// Started through the signalling communication of a launcher
            /// </summary>
            SignalCommunication = 1024,
            /// <summary>
            /// Used while the platform integration provider is active
            /// </summary>
            DuringPlatformIntegrationProvider = 2048
        }

        /// <summary>
        /// Checks if CalnoDex is running with or without ISAR 
        /// </summary>
        public static bool IsIsar => IsarUsage is IsarUsageType.OnPremise or IsarUsageType.Cloud;
        
        /// <summary>
        /// Detects the Isar usage, configures the stack trace logging and selects the fitting Application Configuration.
        /// Called at the beginning of the Awake of the CalnoDex.
        /// </summary>
        private void BeforeApplicationStart()
        {
            // Detection has to come first because the configuration picked below depends on
            // IsarUsage.
            IsarUsage = IsarDetection.DetectIsarCapability();
            // Log and Warning entries are written without stack traces, while Assert, Error and
            // Exception keep full traces.
            UnityEngine.Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.None);
            UnityEngine.Application.SetStackTraceLogType(LogType.Warning, StackTraceLogType.None);
            UnityEngine.Application.SetStackTraceLogType(LogType.Assert, StackTraceLogType.Full);
            UnityEngine.Application.SetStackTraceLogType(LogType.Error, StackTraceLogType.Full);
            UnityEngine.Application.SetStackTraceLogType(LogType.Exception, StackTraceLogType.Full);

            if (IsarUsage == IsarUsageType.None)
            {
                // Uses Instance rather than this, so when a singleton is already registered the
                // configuration is read from and written to that object.
                _activeApplicationConfigurationContainer = Instance.GetPlatformDependentAppConfiguration();
            }
            else
            {
                _activeApplicationConfigurationContainer = Instance.GetISARSpecificAppConfiguration();
            }

            // On a miss ActiveApplicationConfiguration keeps whatever value was serialized on the
            // component.
            if (_activeApplicationConfigurationContainer == null)
            {
                Debug.LogError("Could not find a fitting Application Configuration.", Instance);
                return;
            }

            // Goes through the setter, which drops the value once IsInitialized is true.
            Instance.ActiveApplicationConfiguration = _activeApplicationConfigurationContainer.VeldeLinConfiguration;
        }

        /// <summary>
        /// FormerlySerializedAs keeps values saved under the old field name when scenes and prefabs
        /// load.
        /// </summary>
        [FormerlySerializedAs("_useExtendedDebug")]
        [SerializeField]
        [Tooltip("Suppress Stack Trace in Editor Log")]
        private bool _useSimpleEditorLog = false;
        
        /// <summary>
        /// Maps a registry marker under the LocalMachine hive to an IsarUsageType.
        /// </summary>
        private static class IsarDetection
        {
            /// <summary>
            /// A name of a key (folder, if we're talking exploerer) to be checked in HKLM hive
            /// </summary>
            private const string SUB_KEY_NAME = @"SOFTWARE\CalriNia\Isar";
            /// <summary>
            /// A name of a value (file, if we're talking explorer) to be checked with HKLM hive and SUB_KEY
            /// </summary>
            private const string VALUE_NAME = @"Type";
            
            /// <summary>
            /// Detect is ISAR capabilities present on the system.
            /// </summary>
            /// <remarks>
            /// Assumes the marker is present if HKLM{SUB_KEY}{VALUE_NAME} = value((uint)CalnoDex.IsarType).
            /// In other scenarios, or if hive, key or value are not found, will return OnPremise.
            /// </remarks>
            public static IsarUsageType DetectIsarCapability()
            {
                IsarUsageType result = IsarUsageType.None;
                try
                {
                    RegistryKey isarKey = Registry.LocalMachine.OpenSubKey(SUB_KEY_NAME);
                    if (isarKey != null)
                    {
                        // The value has to be stored as a string; a numeric registry value is not
                        // a string, so "as string" yields null and TryParse fails. IsDefined lets
                        // through only single defined values: "2" gives OnPremise, "4" gives
                        // Cloud, "1" gives None, and a combination such as "6" is rejected and
                        // stays None.
                        if(Int32.TryParse(isarKey.GetValue(VALUE_NAME) as string , out int value)
                        && Enum.IsDefined(typeof(IsarUsageType), value))
                        {
                            result = (IsarUsageType)value;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception while reading the registry is logged and handled the same way
                    // as a missing marker.
                    Debug.LogException(e);
                }
                
                // Logged before the fallback below, so the log reads None when no marker was found
                // even though OnPremise is returned.
                Debug.Log($"Isar Detection: {result}");
                // Every None outcome, including a missing key, a read error or a stored "1", ends
                // as OnPremise, so this method never returns None.
                if (result == IsarUsageType.None)
                {
                    // On-Premise Usage is allowed for normal HLA-Instances on PC
                    result = IsarUsageType.OnPremise;
                }

                return result;
            }
        }
        

        /// <summary>
        /// Finds the specific Application Configuration for Isar scenarios
        /// </summary>
        /// <returns></returns>
        private ApplicationConfigurationContainer GetISARSpecificAppConfiguration()
        {
            // None maps to null, which the caller logs as a missing configuration.
            switch (IsarUsage)
            {
                case IsarUsageType.OnPremise:
                    return _IsarOnPremiseApplicationConfigurationContainer;
                case IsarUsageType.Cloud:
                    return _IsarCloudApplicationConfigurationContainer;
                default:
                    return null;
            }
        }

        [Header("----- ISAR Specific App Configurations -----")] [SerializeField]
        private ApplicationConfigurationContainer _IsarOnPremiseApplicationConfigurationContainer = null;
        
        [SerializeField]
        private ApplicationConfigurationContainer _IsarCloudApplicationConfigurationContainer = null;
        #endregion

        /// <summary>
        ///     The configuration asset that's used for the CalnoDex.
        /// </summary>
        [Tooltip("The configuration asset that is used for the CalnoDex")]
        [SerializeField]
        private CalnoDexConfiguration _activeApplicationConfiguration;

        /// <summary>
        /// Active Application Configuration depending on the
        /// platform that is run
        /// </summary>
        public CalnoDexConfiguration ActiveApplicationConfiguration
        {
            get => _activeApplicationConfiguration;
            set
            {
                // Once initialized the configuration is frozen and later assignments are ignored
                // without a log.
                if (IsInitialized)
                    return;

                _activeApplicationConfiguration = value;
            }
        }

        /// <summary>
        /// All Configurations of application
        /// </summary>
        [Header("----- Platform Dependent App Configurations -----")] [SerializeField]
        // ReSharper disable once InconsistentNaming
        private List<ApplicationConfigurationContainer> _applicationConfigurations = 
            new List<ApplicationConfigurationContainer>();

        /// <summary>
        /// Used only when no MixedRealityToolkit.Instance exists at Awake.
        /// </summary>
        [SerializeField] private MixedRealityToolkit _mixedRealityToolkit = null;


        /// <summary>
        /// finds the application Configuration that should be used for the build
        /// </summary>
        private ApplicationConfigurationContainer GetPlatformDependentAppConfiguration()
        {
            // The first container in list order that supports the WMRHeadset model wins, so the
            // inspector order decides between several matches; null when none supports it.
            return _applicationConfigurations.FirstOrDefault(container => container.SupportedPlatform.Supports(DeviceModel.WMRHeadset));
        }

        /// <summary>
        /// Active Application configuration container
        /// contains active MRTK-Data and active Application Configuration
        /// </summary>
        private static ApplicationConfigurationContainer _activeApplicationConfigurationContainer = null;

        /// <summary>
        ///     The singleton instance of the CalnoDex.
        /// </summary>
        private static CalnoDex _instance;

        #region Dependency Injection

        [Inject]
        private ICalriNiaUserActionsHistoryService _userActionHistoryService = null;
        [Inject]
        private MultiUserService _multiUserService = null;
        [Inject]
        private ICalriNiaGeneralImportService _importService = null;
        [Inject]
        private ICalriNiaGeneralCloudService _cloudService = null;
        [Inject]
        private IHierarchyService _hierarchyService = null;
        [Inject]
        private ICalriNiaObjectInteractionService _interactionService = null;
        [Inject]
        private ICalriNiaMetadataProviderService _metadataProviderService = null;

        #endregion

        #region Service registries

        /// <summary>
        /// Invoked after all registration callbacks have been executed.
        /// </summary>
        private static Action _allServicesRegisteredCallbacksSent;

        /// <summary>
        /// All registered mandatory services by their interface type.
        /// </summary>
        private readonly Dictionary<Type, IVeldeLinService> _mandatoryActiveServices = new Dictionary<Type, IVeldeLinService>();

        /// <summary>
        /// All registered optional services with their interface type.
        /// </summary>
        private readonly List<Tuple<Type, IVeldeLinService>> _optionalActiveServices = new List<Tuple<Type, IVeldeLinService>>();

        /// <summary>
        /// Services whose initialization has not been completed yet.
        /// </summary>
        private readonly HashSet<IVeldeLinService> _openInitializations = new HashSet<IVeldeLinService>();

        /// <summary>
        /// Static so subscribers can queue before the CalnoDex exists; ConcurrentQueue accepts
        /// callbacks from any thread.
        /// </summary>
        private static readonly ConcurrentQueue<Action<ServiceRegistryEventArgs>> _allServicesRegisteredCallbacks = new ConcurrentQueue<Action<ServiceRegistryEventArgs>>();

        private static readonly ConcurrentQueue<Action<ServiceRegistryEventArgs>> _allServicesInitializedCallbacks = new ConcurrentQueue<Action<ServiceRegistryEventArgs>>();

        /// <summary>
        /// One queue per interface type; the three dictionaries match the three
        /// ServiceInitializationEventType values.
        /// </summary>
        private static readonly Dictionary<Type, ConcurrentQueue<Action<ServiceRegistryEventArgs>>> _serviceRegistrationCallbacks = new Dictionary<Type, ConcurrentQueue<Action<ServiceRegistryEventArgs>>>();

        private static readonly Dictionary<Type, ConcurrentQueue<Action<ServiceRegistryEventArgs>>> _serviceSelfInitializationCallbacks = new Dictionary<Type, ConcurrentQueue<Action<ServiceRegistryEventArgs>>>();

        private static readonly Dictionary<Type, ConcurrentQueue<Action<ServiceRegistryEventArgs>>> _serviceInitializationCompleteCallbacks = new Dictionary<Type, ConcurrentQueue<Action<ServiceRegistryEventArgs>>>();

        #endregion

        /// <summary>
        ///     Contains initialization progress states of the CalnoDex.
        /// </summary>
        private enum CalnoDexInitializationState
        {
            /// <summary>
            ///     Represents the default state with no app service instances yet.
            /// </summary>
            None = 0,

            /// <summary>
            ///     The CalnoDex is being initialized.
            /// </summary>
            Started = 1,

            /// <summary>
            ///     All Services are instantiated.
            /// </summary>
            ServicesCreated = 2,

            /// <summary>
            ///     All Services have been instantiated and registered to the CalnoDex.
            /// </summary>
            ServicesRegistered = 3,

            /// <summary>
            ///     All registered Services have been initialized.
            /// </summary>
            ServicesInitialized = 4,

            /// <summary>
            ///     The CalnoDex and its services have been initialized.
            /// </summary>
            InitializationFinished = 5
        }

        /// <summary>
        /// Is the application still initializing.
        /// </summary>
        private bool _isInitializing => (int) _initializationState < (int) CalnoDexInitializationState.InitializationFinished;

        /// <summary>
        /// Are all services registered successfully.
        /// </summary>
        public static bool AreAllServicesRegistered => _initializationState >= CalnoDexInitializationState.ServicesRegistered;

        /// <summary>
        /// Are all services initialized successfully.
        /// </summary>
        public static bool AreAllServicesInitialized => _initializationState >= CalnoDexInitializationState.ServicesInitialized;

        /// <summary>
        /// Current initialization state of the application.
        /// </summary>
        private static CalnoDexInitializationState _initializationState { get; set; }

        /// <summary>
        /// Gets the transform of CalnoDex prefab.
        /// </summary>
        public static Transform Transform => _instance.transform;

        /// <summary>
        ///     Gets the singleton instance of the CalnoDex.
        /// </summary>
        public static CalnoDex Instance
        {
            get
            {
                // Unity's bool test on objects is also false for a destroyed component, so a stale
                // reference triggers a new search.
                if (_instance)
                {
                    return _instance;
                }

                // Zero found creates a new GameObject named CalnoDex with this component; one found
                // is adopted; more than one logs an error and returns null without caching
                // anything.
                CalnoDex[] calnoDexs = FindObjectsOfType<CalnoDex>();
                CalnoDex calnoDex;
                switch (calnoDexs.Length)
                {
                    case 0:
                        var calnoDexGameObject = new GameObject(nameof(CalnoDex));
                        // AddComponent runs the new component's Awake before returning when its
                        // GameObject is active.
                        calnoDex = calnoDexGameObject.AddComponent<CalnoDex>();
                        break;
                    case 1:
                        calnoDex = calnoDexs[0];
                        break;
                    default:
                        Debug.LogError($"Expected exactly 1 {nameof(CalnoDex)} but found {calnoDexs.Length}.");
                        return null;
                }

                _instance = calnoDex;
                return _instance;
            }
        }

        #region Initialization and Registration

        /// <summary>
        /// Has been Application already initialized?
        /// </summary>
        public static bool IsInitialized { get; private set; } = false;

        /// <summary>
        /// debug flag that can be set when the application is currently shutting down
        /// </summary>
        [HideInInspector]
        public static bool IsDestroying = false;

        private void AwakeCalnoDex()
        {
            // Set by OnApplicationQuit, so an Awake during shutdown skips the whole start-up.
            if (IsDestroying)
            {
                return;
            }

            // Must run before the MRTK profile assignment below, which reads the container chosen
            // there.
            BeforeApplicationStart();
            try
            {
                MixedRealityToolkit activeMRTK = _mixedRealityToolkit;
                // The live MixedRealityToolkit singleton is preferred; the serialized reference is
                // the fallback.
                if (!MixedRealityToolkit.Instance)
                {
                    Debug.LogError($"Failed to properly initialize the {nameof(CalnoDex)}, missing MixedRealityToolkit instance");
                }
                else
                {
                    activeMRTK = MixedRealityToolkit.Instance;
                }

                if (!_activeApplicationConfigurationContainer.MRTKConfiguration)
                {
                    Debug.LogError($"Failed to properly initialize the {nameof(CalnoDex)}, missing MRTK Configuration");
                }
                // The assignment runs even after the error above; any exception from it or from a
                // missing container is caught and logged below.
                activeMRTK.ActiveProfile = _activeApplicationConfigurationContainer.MRTKConfiguration;
            }
            catch (Exception e)
            {
                Debug.LogError($"Failed to properly initialize the {nameof(CalnoDex)}");
                Debug.LogException(e);
            }

            // The state is static, so each Awake that gets here restarts progress from None.
            _initializationState = CalnoDexInitializationState.None;

            if (_activeApplicationConfiguration.InitializeOnAwake)
            {
                // Make sure we only ever have one Instance of the CalnoDex.
                if (Instance && _instance != this)
                {
                    // Destroy(this) removes only this component, not its GameObject.
                    Destroy(this);
                    Debug.LogWarning($"Trying to initialize a second instance of the {nameof(CalnoDex)}. Additional Instance was destroyed");
                }
                else if (!IsInitialized)
                {
                    // Reached for the singleton only while nothing has been initialized yet.
                    InitializeInstance();
                }
                else
                {
                    Debug.LogError($"Failed to properly initialize the {nameof(CalnoDex)}");
                }
            }

            // The timer is started before the pump, since the pump and the callback executors ask
            // FPSTimer.HasTimeForMaxFPSElapsed whether the frame budget is spent.
            FPSTimer.StartTimer(60);
            // Starts the coroutine that drains _actionsToInvokeInMainThread; it runs even when
            // InitializeOnAwake is false, so queued actions still execute.
            IsActionInvocationInMainThreadActive = true;
        }

        private void InitializeInstance()
        {
            if (IsInitialized)
            {
                return;
            }

            // _instance is set before the background task starts, so static lookups made from the
            // task resolve to this object without a scene search.
            _instance = this;

            if (ActiveApplicationConfiguration != null)
            {
                // With no configuration nothing starts and the state stays None.
                InitializeCalnoDexInBackgroundThread();
            }
        }

        /// <summary>
        ///     Initializes this instance of the CalnoDex in a background thread.
        /// </summary>
        private void InitializeCalnoDexInBackgroundThread()
        {
            float beginInitTime = Time.realtimeSinceStartup;
            // InitializeCalnoDex runs on a thread-pool thread, so it must not call Unity APIs
            // directly; everything that needs the main thread goes through
            // EnqueueActionToMainThreadQueue.
            Task initTask = Task.Run(InitializeCalnoDex);

            // This loop spins on the calling thread until the task ends, so Awake returns only
            // after registration; the work queued by the task runs afterwards in the pump
            // coroutine.
            while (!initTask.IsCompleted)
            {
            }

            if (initTask.IsCanceled || initTask.IsFaulted)
            {
                Debug.LogError($"{nameof(CalnoDex)} initialization failed.");
                if (initTask.Exception != null)
                {
                    Debug.LogException(initTask.Exception);
                }
                return;
            }

            // Started once the task has run to completion; the coroutine only acts once
            // IsInitialized becomes true.
            StartCoroutine(WaitForInitializationFinishedCoroutine(beginInitTime));
        }

        /// <summary>
        /// Because Screen.SetResolution cant be called from a non-mainthread, we wait for the end of the initialisation
        /// and then set the resolution
        /// </summary>
        /// <param name="beginInitTime">started time of the app</param>
        /// <returns>YieldInstruction</returns>
        private IEnumerator WaitForInitializationFinishedCoroutine(float beginInitTime)
        {
            // Polls once per frame until OnServiceInitializationComplete sets IsInitialized.
            while (!IsInitialized)
            {
                yield return null;
            }

            // realtimeSinceStartup ignores time scale; a begin of 2.50 and a current value of 4.75
            // logs 2.25s.
            float duration = Time.realtimeSinceStartup - beginInitTime;
            Debug.Log($"{nameof(CalnoDex)} successfully initialized within {duration:F2}s.", gameObject);
            
            try
            {
                //this must be done the main thread since Screen.SetResolution can not be called from
                //a special thread
                Screen.SetResolution(1280,720,false);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        #region Main Initialization Callbacks

        /// <summary>
        /// Callback sent when the CalnoDex starts,
        /// before any of the services are initialized.
        /// </summary>
        public static event EventHandler OnCalnoDexStarted;

        /// <summary>
        /// Callback sent when there was some kind of failure while
        /// initializing a selected list of services
        /// </summary>
        public static event EventHandler<List<IVeldeLinService>> OnInitializationFailure;

        #endregion

        /// <summary>
        ///     Initializes this instance of the CalnoDex.
        /// </summary>
        private void InitializeCalnoDex()
        {
            _initializationState = CalnoDexInitializationState.Started;

            if (ActiveApplicationConfiguration == null)
            {
                Debug.LogError("No Configuration for the CalnoDex found, cannot initialize the app.");
                return;
            }

            // Raised on the thread-pool thread, so handlers must not touch Unity objects.
            // InitializeAllAvailableServices raises it a second time on the main thread.
            OnCalnoDexStarted?.Invoke(this, EventArgs.Empty);

            RegisterAllAvailableServices();

            // Has to be set before the queued coroutines run, because SelfInitialization and
            // InitializationComplete callbacks wait for AreAllServicesRegistered.
            _initializationState = CalnoDexInitializationState.ServicesRegistered;

            // Register to when everything is already registered and invoke every registration callback once more.
            var eventArgs = new ServiceRegistryEventArgs();
            // Subscribed before queuing so the coroutine starts service initialization once it has
            // drained the all-registered subscribers.
            _allServicesRegisteredCallbacksSent += InitializeAllAvailableServices;
            // Queued after the per-service Registration coroutines that the priority sort queued,
            // so those start first on the main thread.
            EnqueueActionToMainThreadQueue(() =>
            {
                StartCoroutine(ExecuteAllServicesRegisteredCallbacks(eventArgs));
            });
        }
        #region Service registration
        /// <summary>
        /// Create and Registers all available services of all profiles
        /// in CalnoDex
        /// </summary>
        private void RegisterAllAvailableServices()
        {
            // Mandatory first, then optional, then the sort; the sort re-registers everything and
            // queues the Registration callbacks, so it has to come last.
            RegisterMandatoryServices();
            RegisterOptionalServices();
            OrderServiceRegistriesAccordingToPriority();
        }

        /// <summary>
        /// Registers all Mandatory profile specific application services
        /// </summary>
        private void RegisterMandatoryServices()
        {
            // A failure is only logged and registration goes on with the next service. Reading
            // PlatformProvider here also fills its static cache and, when the service is missing,
            // logs a second error from GetService.
            if (
                !RegisterService<ICalriNiaPlatformProvider>(ActiveApplicationConfiguration.PlatformProviderConfiguration
                    .PlatformProviderImplementation, ActiveApplicationConfiguration.PlatformProviderConfiguration, typeof(ICalriNiaPlatformProvider)) ||
                PlatformProvider == null)
            {
                Debug.LogError("Failed to register the Platform Provider!");
            }

            if (!RegisterService<ICalnoDexSettingsProvider>(ActiveApplicationConfiguration
                .ApplicationSettingsProviderConfiguration
                .ApplicationSettingsProviderImplementation, ActiveApplicationConfiguration.ApplicationSettingsProviderConfiguration, typeof(ICalnoDexSettingsProvider)) ||
                ApplicationSettingsProvider == null)
            {
                Debug.LogError("Failed to register the Application Settings Provider!");
            }

            if (!RegisterService<ICalriNiaUserManagementService>(ActiveApplicationConfiguration
                .UserManagementServiceConfiguration
                .UserManagementServiceImplementation, ActiveApplicationConfiguration.UserManagementServiceConfiguration, typeof(ICalriNiaUserManagementService)) ||
                UserManagementService == null)
            {
                Debug.LogError("Failed to register the User Management Service!");
            }

            if (!RegisterService<IVeldeLinWorldService>(ActiveApplicationConfiguration
                .AppWorldServiceConfiguration
                .AppWorldServiceImplementation, ActiveApplicationConfiguration.AppWorldServiceConfiguration, typeof(IVeldeLinWorldService)) || AppWorldService == null)
            {
                Debug.LogError("Failed to register the App World Service!");
            }

            if (!RegisterService<ICalriNiaInputService>(ActiveApplicationConfiguration
                .InputServiceConfiguration
                .InputServiceImplementation, ActiveApplicationConfiguration.InputServiceConfiguration, typeof(ICalriNiaInputService)) || InputService == null)
            {
                Debug.LogError("Failed to register the Input Service!");
            }

            if (!RegisterService<ICalriNiaSpatialAwarenessService>(
                    ActiveApplicationConfiguration.SpatialAwarenessServiceConfiguration.SpatialAwarenessServiceImplementation, ActiveApplicationConfiguration.SpatialAwarenessServiceConfiguration, typeof(ICalriNiaSpatialAwarenessService)) ||
                SpatialAwarenessService == null)
            {
                Debug.LogError("Failed to register the Spatial Awareness Service!");
            }

            if (!RegisterService<ICalriNiaNotificationService>(ActiveApplicationConfiguration
                .NotificationServiceConfiguration
                .NotificationServiceImplementation, ActiveApplicationConfiguration.NotificationServiceConfiguration, typeof(ICalriNiaNotificationService)) ||
                NotificationService == null)
            {
                Debug.LogError("Failed to register the Notification Service!");
            }
            
        }

        /// <summary>
        ///     Registers all feature services for the CalnoDex w.r.t the active profiles.
        /// </summary>
        private void RegisterOptionalServices()
        {
            
            // Optional services are only set up and registered when their flag in the
            // configuration is set.
            if (ActiveApplicationConfiguration.IsUserActionsHistoryServiceEnabled)
            {
                var settings = ActiveApplicationConfiguration.UserActionsHistoryServiceConfiguration;
                Type serviceType = typeof(ICalriNiaUserActionsHistoryService);
                // Zenject supplies this instance, so it gets its settings and interface type here,
                // before registration, in place of the constructor arguments RegisterService
                // passes to mandatory services.
                _userActionHistoryService.Initialize(settings, serviceType);
                if (!RegisterServiceInternal(_userActionHistoryService))
                {
                    Debug.LogError("Failed to register the User Actions History Service!");
                }
            }

            if (ActiveApplicationConfiguration.IsMultiUserServiceEnabled)
            {
                var settings = ActiveApplicationConfiguration.MultiUserServiceConfiguration;
                Type serviceType = typeof(ICalriNiaMultiUserService);
                _multiUserService.Initialize(settings, serviceType);
                // The field is typed as the concrete MultiUserService, so the interface is given
                // explicitly; letting T be inferred from the field would register it under the
                // class type instead.
                if (!RegisterServiceInternal<ICalriNiaMultiUserService>(_multiUserService))
                {
                    Debug.LogError("Failed to register the Multi-User Service!");
                }
            }

            if (ActiveApplicationConfiguration.IsGeneralImportServiceEnabled)
            {
                var settings = ActiveApplicationConfiguration.GeneralImportServiceConfiguration;
                Type serviceType = typeof(ICalriNiaGeneralImportService);
                _importService.Initialize(settings, serviceType);
                if (!RegisterServiceInternal(_importService))
                {
                    Debug.LogError("Failed to register Import Service!");
                }
            }

            if (ActiveApplicationConfiguration.IsGeneralCloudServiceEnabled)
            {
                var settings = ActiveApplicationConfiguration.GeneralCloudServiceConfiguration;
                var serviceType = typeof(ICalriNiaGeneralCloudService);
                _cloudService.Initialize(settings, serviceType);
                if (!RegisterServiceInternal(_cloudService))
                {
                    Debug.LogError("Failed to register Cloud Service!");
                }
            }

            if (ActiveApplicationConfiguration.IsHierarchyServiceEnabled)
            {
                var settings = ActiveApplicationConfiguration.HierarchyServiceConfiguration;
                var serviceType = typeof(IHierarchyService);
                _hierarchyService.Initialize(settings ,serviceType);
                if (!RegisterServiceInternal(_hierarchyService))
                {
                    Debug.LogError("Failed to register Hierarchy Service!");
                }
            }

            if (ActiveApplicationConfiguration.IsObjectInteractionServiceEnabled)
            {
                var settings = ActiveApplicationConfiguration.ObjectInteractionServiceConfiguration;
                var serviceType = typeof(ICalriNiaObjectInteractionService);
                _interactionService.Initialize(settings, serviceType);
                if (!RegisterServiceInternal(_interactionService))
                {
                    Debug.LogError("Failed to register Object Interaction Service!");
                }
            }

            if (ActiveApplicationConfiguration.IsMetadataServiceEnabled)
            {
                var settings = ActiveApplicationConfiguration.MetadataServiceConfiguration;
                var serviceType = typeof(ICalriNiaMetadataProviderService);
                _metadataProviderService.Initialize(settings, serviceType);
                if (!RegisterServiceInternal(_metadataProviderService))
                {
                    Debug.LogError("Failed to register the Metadata Service!");
                }
            }
        }

        /// <summary>
        /// This function will order the service registries in the two dictionaries based on their priority.
        /// Mostly relevant for the initialization progress, but good to have all services ordered.
        /// </summary>
        private void OrderServiceRegistriesAccordingToPriority()
        {
            // OrderBy sorts ascending and is stable, so lower Priority values come first and equal
            // priorities keep their registration order; priorities 10, 0, 5 become 0, 5, 10.
            // ToArray takes the copy before Clear, since OrderBy is lazy and would otherwise read
            // the emptied dictionary.
            var orderedMandatoryRegistries = _mandatoryActiveServices.OrderBy(m => m.Value.Priority).ToArray();
            // Clearing before re-adding is what lets RegisterServiceInternal accept the same
            // instances again, because its duplicate lookup would otherwise find each one and
            // refuse it.
            _mandatoryActiveServices.Clear();
            foreach (var registry in orderedMandatoryRegistries)
            {
                // Re-adding with sendRegistrationCallback set queues the per-service Registration
                // callbacks now that the order is final. The instances are still in
                // _openInitializations, so their result events are not subscribed a second time.
                RegisterServiceInternal(registry.Key, registry.Value, true);
            }

            var orderedOptionalRegistries = _optionalActiveServices.OrderBy(service => service.Item2.Priority).ToArray();
            _optionalActiveServices.Clear();
            foreach (var registry in orderedOptionalRegistries)
            {
                RegisterServiceInternal(registry.Item1, registry.Item2, true);
            }
        }

        #endregion

        #region Service de-registration

        /// <summary>
        /// Clear all cached references to mandatory services.
        /// </summary>
        /// <remarks>
        /// Reset the static references to the mandatory services - otherwise
        /// we get destroyed objects in the editor after shutdown.
        /// </remarks>
        private void ClearMandatoryServiceCache()
        {
            // A null cache makes the next property access look the service up again; a null lookup
            // result is stored too, so each later access retries.
            _platformProvider = null;
            _applicationSettingsProvider = null;
            _userManagementService = null;
            _appWorldService = null;
            _inputService = null;
            _spatialAwarenessService = null;
            _notificationService = null;
        }

        #endregion

        #endregion

        #region Initialization classes

        /// <summary>
        /// Describes the type of event, that has been fired for a service.
        /// </summary>
        public enum ServiceInitializationEventType
        {
            /// <summary>
            /// This service has been registered to the CalnoDex.
            /// </summary>
            Registration = 0,
            /// <summary>
            /// This service has been self-initialized.
            /// </summary>
            SelfInitialization = 1,
            /// <summary>
            /// The initialization of this service has been completed.
            /// </summary>
            InitializationComplete = 2
        }

        /// <summary>
        /// contains data for all service initialization callbacks
        /// </summary>
        public class ServiceRegistryEventArgs : EventArgs
        {
        }

        /// <summary>
        /// data container for all service initialization callbacks
        /// </summary>
        /// <typeparam name="T">AppService that fulfills all services</typeparam>
        public class BaseServiceRegistryEventArgs<T> : ServiceRegistryEventArgs
            where T : IVeldeLinService
        {
            /// <summary>
            /// data container for the callbacks
            /// </summary>
            /// <param name="type">type of the service that is called</param>
            public BaseServiceRegistryEventArgs(T type)
            {
                ServiceType = type;
            }

            /// <summary>
            /// The service that was registered.
            /// </summary>
            public T ServiceType;

            /// <summary>
            /// Describes which of the initialization steps has been completed.
            /// </summary>
            public ServiceInitializationEventType InitializationStep;
        }

        /// <summary>
        /// contains data for all service initialization callbacks which has been registered
        /// </summary>
        /// <typeparam name="T">AppService that fulfills all services</typeparam>
        public class ServiceRegisteredEventArgs<T> : BaseServiceRegistryEventArgs<T>
            where T : IVeldeLinService
        {
            public ServiceRegisteredEventArgs(T type) : base(type)
            {
                InitializationStep = ServiceInitializationEventType.Registration;
            }
        }

        /// <summary>
        /// contains data for all service initialization callbacks which has been self-initialized
        /// </summary>
        /// <typeparam name="T">AppService that fulfills all services</typeparam>
        public class ServiceSelfInitializedEventArgs<T> : BaseServiceRegistryEventArgs<T>
            where T : IVeldeLinService
        {
            public ServiceSelfInitializedEventArgs(T type) : base(type)
            {
                InitializationStep = ServiceInitializationEventType.SelfInitialization;
            }
        }

        /// <summary>
        /// contains data for all service initialization callbacks which has been completed to initialize
        /// </summary>
        /// <typeparam name="T">AppService that fulfills all services</typeparam>
        public class ServiceInitializationCompletedEventArgs<T> : BaseServiceRegistryEventArgs<T>
            where T : IVeldeLinService
        {
            public ServiceInitializationCompletedEventArgs(T type) : base(type)
            {
                InitializationStep = ServiceInitializationEventType.InitializationComplete;
            }
        }
        #endregion

        #region Service initialization

        /// <summary>
        /// This function will initialize all available services
        /// </summary>
        private void InitializeAllAvailableServices()
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // Runs on the main thread, called at the end of ExecuteAllServicesRegisteredCallbacks.
            if (_activeApplicationConfiguration == null)
            {
                return;
            }

            // Second raise of OnCalnoDexStarted in one start-up, this time on the main thread.
            OnCalnoDexStarted?.Invoke(this, EventArgs.Empty);

            // Clear List with every new Initialization attempt
            _failedInitializations.Clear();

            // First initialize Mandatory Services
            foreach (var service in _mandatoryActiveServices)
            {
                // Results come back through the events subscribed at registration; completion is
                // tracked in _openInitializations, not here.
                service.Value.InitializeSelf();
            }

            // Then Optional Services
            foreach (var service in _optionalActiveServices)
            {
                service.Item2.InitializeSelf();
            }

            // Unsubscribing keeps a later call of _allServicesRegisteredCallbacksSent from
            // initializing the services again.
            _allServicesRegisteredCallbacksSent -= InitializeAllAvailableServices;
            sw.Stop();
        }

        private void OnServiceSelfInitializationResult(object sender, bool result)
        {
            // Failed self-initializations are not recorded; only
            // InitializationCompletedResultEvent feeds _failedInitializations and the open set.
            IVeldeLinService service = (IVeldeLinService) sender;

            // Invoke any service initialized callbacks.
            if (result)
            {
                // StartCoroutine is a Unity call, so it goes through the main-thread queue.
                EnqueueActionToMainThreadQueue(() =>
                {
                    StartCoroutine(ExecuteServiceInitializationCallbacks(service, service.AppServiceInterfaceType,
                        ServiceInitializationEventType.SelfInitialization));
                });
            }
        }

        private void OnServiceInitializationComplete(object sender, bool result)
        {
            var service = (IVeldeLinService) sender;

            // Every result, success or failure, closes the open entry; a second report from the
            // same service leaves the count unchanged.
            if (_openInitializations.Contains(service))
            {
                _openInitializations.Remove(service);
            }

            // Invoke any service initialized callbacks.
            if (result)
            {
                EnqueueActionToMainThreadQueue(() =>
                {
                    StartCoroutine(ExecuteServiceInitializationCallbacks(service, service.AppServiceInterfaceType,
                        ServiceInitializationEventType.InitializationComplete));
                });
            }
            else
            {
                Debug.LogError("Could not initialize Service: " + service.Name);
                _failedInitializations.Add(service);
            }

            // The outcome is settled only when the last open service reports. With any failure
            // OnInitializationFailure gets the failed list and the state stays below
            // ServicesInitialized, so IsInitialized stays false and Update and LateUpdate forward
            // nothing.
            if (_openInitializations.Count == 0)
            {
                // Execute callback only when there was something failing while initializing
                if (_failedInitializations.Count > 0)
                {
                    OnInitializationFailure?.Invoke(this ,_failedInitializations);
                    Debug.LogWarning("Initialization failed");
                }
                else
                {
                    // ServicesInitialized passes straight on to InitializationFinished; the
                    // _isInitializing check keeps this block from running twice.
                    _initializationState = CalnoDexInitializationState.ServicesInitialized;

                    if (_isInitializing)
                    {
                        // Queued before the state changes, but the callbacks run later on the main
                        // thread, when IsInitialized is already true.
                        RaiseAllServicesInitializedEvent();

                        _initializationState = CalnoDexInitializationState.InitializationFinished;
                        IsInitialized = true;
                        Debug.Log("All Services have been successfully initialized.", gameObject);
                    }
                }
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                sb.Append($"Service {service} has been initialized:\n\n");
                sb.Append("The following Services are not yet initialized:\n");
                foreach (IVeldeLinService remain in _openInitializations)
                {
                    sb.Append(remain.Name + ",\n");
                }
            }
        }
        #endregion

        #region Service Event

        /// <summary>
        /// this function will be called after all services
        /// have been initialized successfully
        /// </summary>
        private void RaiseAllServicesInitializedEvent()
        {
            // Queued so the subscribers run on the main thread within the frame budget.
            ServiceRegistryEventArgs eventArgs = new ServiceRegistryEventArgs();
            EnqueueActionToMainThreadQueue(() =>
            {
                StartCoroutine(ExecuteAllServicesInitializedCallbacks(eventArgs));
            });
        }

        /// <summary>
        /// delegates enable function to all services
        /// </summary>
        private void EnableAllServices()
        {
            if (_activeApplicationConfiguration == null)
            {
                return;
            }

            if (!IsInitialized)
            {
                return;
            }

            // First Enable Mandatory Services
            foreach (var service in _mandatoryActiveServices)
            {
                service.Value.Enable();
            }

            // Then Optional Services
            foreach (var service in _optionalActiveServices)
            {
                service.Item2.Enable();
            }
        }

        /// <summary>
        /// delegates update function to all services
        /// </summary>
        private void UpdateAllServices()
        {
            // Nothing is forwarded until IsInitialized; mandatory services update before optional
            // ones, each group in priority order.
            if (_activeApplicationConfiguration == null)
            {
                return;
            }

            if (!IsInitialized)
            {
                return;
            }

            // First Update Mandatory Services
            foreach (var service in _mandatoryActiveServices)
            {
                service.Value.Update();
            }

            // Then Optional Services
            foreach (var service in _optionalActiveServices)
            {
                service.Item2.Update();
            }
        }

        /// <summary>
        /// delegates LateUpdate function to all services
        /// </summary>
        private void LateUpdateAllServices()
        {
            if (_activeApplicationConfiguration == null)
            {
                return;
            }

            if (!IsInitialized)
            {
                return;
            }

            // First LateUpdate Mandatory Services
            foreach (var service in _mandatoryActiveServices)
            {
                service.Value.LateUpdate();
            }

            // Then Optional Services
            foreach (var service in _optionalActiveServices)
            {
                service.Item2.LateUpdate();
            }
        }

        /// <summary>
        /// delegates disable function to all services
        /// </summary>
        private void DisableAllServices()
        {
            if (_activeApplicationConfiguration == null)
            {
                return;
            }

            if (!IsInitialized)
            {
                return;
            }

            // First Destroy Optional Services
            foreach (var service in _optionalActiveServices)
            {
                service.Item2.Disable();
            }

            // Then Mandatory Services
            foreach (var service in _mandatoryActiveServices)
            {
                service.Value.Disable();
            }
        }

        /// <summary>
        /// This function will be executed at the last frame of Unity.
        /// </summary>
        private void DestroyAllServices()
        {
            if (_activeApplicationConfiguration == null)
            {
                return;
            }

            if (!IsInitialized)
            {
                return;
            }

            // First Destroy Optional Services
            foreach (var service in GetInvertedActiveOptionalServices())
            {
                service.Destroy();
            }

            // Then Mandatory Services
            var mandatoryServices = GetInvertedActiveMandatoryServices();
            while (mandatoryServices.Count > 0)
            {
                // Popping reverses priority order, so mandatory services that start first are
                // destroyed last.
                var kvp = mandatoryServices.Pop();
                kvp.Destroy();
            }
        }
        #endregion

        #region Getter and helper functions

        #region Service getter regions

        /// <summary>
        /// Description of the current state
        /// regarding the platform used and device configurations
        /// </summary>
        public static ICalriNiaPlatformProvider PlatformProvider => _platformProvider ?? (_platformProvider = GetService<ICalriNiaPlatformProvider>(null, true));

        /// <summary>
        /// Provides access to all available
        /// AppConfigurations via the service
        /// </summary>
        public static ICalnoDexSettingsProvider ApplicationSettingsProvider => _applicationSettingsProvider ?? (_applicationSettingsProvider = GetService<ICalnoDexSettingsProvider>(null, true));

        /// <summary>
        /// Provides applications with a user management that specifies the current user
        /// </summary>
        public static ICalriNiaUserManagementService UserManagementService => _userManagementService ?? (_userManagementService = GetService<ICalriNiaUserManagementService>(null, true));

        /// <summary>
        /// Provides applications with a world that is made of multiple CalriNia-Applications with different scenes
        /// </summary>
        public static IVeldeLinWorldService AppWorldService => _appWorldService ?? (_appWorldService = GetService<IVeldeLinWorldService>(null, true));

        /// <summary>
        /// Provides access to global input observables.
        /// </summary>
        public static ICalriNiaInputService InputService => _inputService ?? (_inputService = GetService<ICalriNiaInputService>(null, true));

        /// <summary>
        /// Provides data about the surrounding and user comfort zone (Extension of MRTK-SpatialAwarenessService)
        /// </summary>
        public static ICalriNiaSpatialAwarenessService SpatialAwarenessService => _spatialAwarenessService ?? (_spatialAwarenessService = GetService<ICalriNiaSpatialAwarenessService>(null, true));

        /// <summary>
        /// Provides applications with the option to show one notification at a time {automatically handled}
        /// </summary>
        public static ICalriNiaNotificationService NotificationService => _notificationService ?? (_notificationService = GetService<ICalriNiaNotificationService>(null, true));

        #region mandatory services caching
        /// <summary>
        /// <see cref="PlatformProvider"/>
        /// </summary>
        private static ICalriNiaPlatformProvider _platformProvider = null;
        /// <summary>
        /// <see cref="ApplicationSettingsProvider"/>
        /// </summary>
        private static ICalnoDexSettingsProvider _applicationSettingsProvider = null;
        /// <summary>
        /// <see cref="UserManagementService"/>
        /// </summary>
        private static ICalriNiaUserManagementService _userManagementService = null;
        /// <summary>
        /// <see cref="AppWorldService"/>
        /// </summary>
        private static IVeldeLinWorldService _appWorldService = null;
        /// <summary>
        /// <see cref="InputService"/>
        /// </summary>
        private static ICalriNiaInputService _inputService = null;
        /// <summary>
        /// <see cref="SpatialAwarenessService"/>
        /// </summary>
        private static ICalriNiaSpatialAwarenessService _spatialAwarenessService = null;
        /// <summary>
        /// <see cref="NotificationService"/>
        /// </summary>
        private static ICalriNiaNotificationService _notificationService = null;
        #endregion
        #endregion

        #region External Registration

        /// <summary>
        /// Register a service dynamically that is not part of the initialization process
        /// but should still be an available service inside the app.
        /// </summary>
        /// <typeparam name="T"> is a concrete type of the service</typeparam>
        /// <param name="concreteType">interface that the service is using to register and get the object - MUST implement<see cref="IVeldeLinService"/></param>
        /// <param name="args">Arguments to be passed to the constructor.</param>
        /// <returns>flag that returns if the process of registering the service was successful.</returns>
        public static bool RegisterServiceExternally<T>(Type concreteType, params object[] args) where T : IVeldeLinService
        {
            // Goes through Instance, which may create a CalnoDex. After InitializationFinished the
            // new service is initialized and enabled straight away by RegisterServiceInternal.
            return Instance.RegisterService<T>(concreteType, args);
        }

        /// <summary>
        ///     Registers a CalnoDex service of the specified type.
        /// </summary>
        /// <typeparam name="T">The interface type the service will implement.</typeparam>
        /// <param name="concreteType">The concrete type the service will use.</param>
        /// <param name="args">Arguments to be passed to the constructor.</param>
        /// <returns>True if the service was successfully registered.</returns>
        private bool RegisterService<T>(Type concreteType, params object[] args) where T : IVeldeLinService
        {
            // Debug code.
            var sw = new Stopwatch();
            sw.Start();
            if (concreteType == null)
            {
                Debug.LogError("Unable to register a service with a null concrete type.");
                return false;
            }

            // Only IVeldeLinService is checked here; a type that does not implement T fails at
            // the cast below and is caught there.
            if (!typeof(IVeldeLinService).IsAssignableFrom(concreteType))
            {
                Debug.LogError($"Unable to register the {concreteType.Name} service. It does not implement {typeof(IVeldeLinService)}.");
                return false;
            }

            // Create an instance of the concrete type and forward its construction parameters.
            T serviceInstance;

            try
            {
                // For mandatory services args are the configuration object and the interface type,
                // so concreteType needs a public constructor taking those two in that order. A
                // missing constructor, or a type that does not implement T, throws and is reported
                // below.
                serviceInstance = (T) Activator.CreateInstance(concreteType, args);
            }
            catch (Exception e)
            {
                Debug.LogError($"Failed to register the {concreteType.Name} service: {e.GetType()} - {e.Message}");
                return false;
            }

            bool result = RegisterServiceInternal(serviceInstance);
            sw.Stop();
            // 16 ms is about one frame at 60 frames per second; only slower registrations are
            // logged.
            if (sw.ElapsedMilliseconds > 16)
            {
                Debug.Log($"RegisterService took {sw.ElapsedMilliseconds}ms");
            }

            return result;
        }

        /// <summary>
        ///     Registers a CalnoDex service of the specified type.
        /// </summary>
        /// <typeparam name="T">The interface type the service will implement.</typeparam>
        /// <param name="serviceInstance">Instance of the service to register.</param>
        /// <returns>True if the service was successfully registered.</returns>
        private bool RegisterServiceInternal<T>(T serviceInstance) where T : IVeldeLinService
        {
            // typeof(T) is the static type at the call site, not the runtime type, so the generic
            // argument decides the key the service is stored and found under.
            Type interfaceType = typeof(T);
            return RegisterServiceInternal(interfaceType, serviceInstance);
        }

        /// <summary>
        ///     Registers a CalnoDex service of the specified type.
        /// </summary>
        /// <param name="interfaceType">The interface type the service will implement.</param>
        /// <param name="serviceInstance">Instance of the service to register.</param>
        /// <param name="sendRegistrationCallback">True, to send service registration callbacks directly.</param>
        /// <returns>True if the service was successfully registered.</returns>
        private bool RegisterServiceInternal(Type interfaceType, IVeldeLinService serviceInstance, bool sendRegistrationCallback = false)
        {
            if (serviceInstance == null)
            {
                Debug.LogWarning("Unable to add a " + interfaceType.Name + " service with a null instance.");
                return false;
            }

            if (!CanGetService(interfaceType))
            {
                return false;
            }

            // Refuses a second service that matches the same interface and name.
            var existing = GetServiceByNameInternal(interfaceType, serviceInstance.Name);
            if (existing != null)
            {
                Debug.LogError("There's already a " + interfaceType.Name + "." + existing.Name + " registered!");
                return false;
            }

            if (IsMandatoryService(interfaceType)) // Core Managers
            {
                // Mandatory services are keyed by interface type, so each mandatory interface
                // holds a single service.
                _mandatoryActiveServices.Add(interfaceType, serviceInstance);

                // The Contains guard stops an instance passed again, as
                // OrderServiceRegistriesAccordingToPriority does, from getting its handlers
                // attached twice, which would report each of its results twice.
                if (!_openInitializations.Contains(serviceInstance))
                {
                    _openInitializations.Add(serviceInstance);
                    serviceInstance.SelfInitializationResultEvent += OnServiceSelfInitializationResult;
                    serviceInstance.InitializationCompletedResultEvent += OnServiceInitializationComplete;
                }
            }
            else if (typeof(IVeldeLinService).IsAssignableFrom(interfaceType)) // Opt-in Manages
            {
                _optionalActiveServices.Add(new Tuple<Type, IVeldeLinService>(interfaceType, serviceInstance));

                if (!_openInitializations.Contains(serviceInstance))
                {
                    _openInitializations.Add(serviceInstance);
                    serviceInstance.SelfInitializationResultEvent += OnServiceSelfInitializationResult;
                    serviceInstance.InitializationCompletedResultEvent += OnServiceInitializationComplete;
                }
            }
            else
            {
                Debug.LogError("Unable to register " + interfaceType.Name + ". Concrete type does not implement " + typeof(IVeldeLinService).Name + ".");
                return false;
            }

            // Initialize and enable the new service instantly.
            if (!_isInitializing)
            {
                // Reached only once the state is InitializationFinished, for instance for a
                // service added through RegisterServiceExternally; during start-up
                // InitializeAllAvailableServices calls InitializeSelf for every registered service
                // instead.
                serviceInstance.InitializeSelf();
                serviceInstance.Enable();
            }

            // During start-up only the priority re-registration asks for this, so each start-up
            // service sends Registration once, in priority order.
            if (sendRegistrationCallback)
            {
                // Send any registration callbacks to prevent FIFO conflicts.
                EnqueueActionToMainThreadQueue(() =>
                {
                    StartCoroutine(ExecuteServiceInitializationCallbacks(serviceInstance, interfaceType,
                        ServiceInitializationEventType.Registration));
                });
            }

            return true;
        }
        #endregion

        #region Service getter internal functions

        /// <summary>
        ///     Gets an CalnoDex service of the specified type if one exists.
        /// </summary>
        /// <param name="name">The optional name of the CalnoDex service to retrieve.</param>
        /// <typeparam name="T">The type of CalnoDex service to receive.</typeparam>
        /// <param name="showLogs">Flag that gives the option at call to suppress some logs e.g to just check if the service is there.</param>
        /// <returns>The CalnoDex service or null.</returns>
        public static T GetService<T>(string name = null, bool showLogs = true) where T : IVeldeLinService
        {
            // Debug code.
            var sw = new Stopwatch();
            sw.Start();
            Type interfaceType = typeof(T);
            T service = GetServiceByName<T>(name);
            if (service == null && showLogs)
            {
                Debug.LogError("Unable to find " + ((string.IsNullOrWhiteSpace(name) ? interfaceType.Name : name)  + " service."));
            }

            sw.Stop();
            if (sw.ElapsedMilliseconds > 16)
            {
                Debug.Log($"GetService took {sw.ElapsedMilliseconds}ms");
            }

            return service;
        }

        /// <summary>
        /// Gets an CalnoDex service by its service name.
        /// </summary>
        /// <typeparam name="T">The type of CalnoDex service to receive.</typeparam>
        /// <param name="serviceName">The name of the CalnoDex service.</param>
        /// <returns>The CalnoDex service or null.</returns>
        private static T GetServiceByName<T>(string serviceName) where T : IVeldeLinService
        {
            return (T) GetServiceByNameInternal(typeof(T), serviceName);
        }

        /// <summary>
        ///     Gets an CalnoDex service by its service name.
        /// </summary>
        /// <param name="interfaceType">The type of CalnoDex service to receive.</param>
        /// <param name="serviceName">The name of the CalnoDex service.</param>
        /// <returns>The CalnoDex service or null.</returns>
        private static IVeldeLinService GetServiceByNameInternal(Type interfaceType, string serviceName)
        {
            if (!CanGetService(interfaceType))
            {
                return null;
            }

            IVeldeLinService service = null;

            if (Instance.IsMandatoryService(interfaceType)) // Mandatory Managers
            {
                // Mandatory services are found only by their exact registration key; the name
                // check still applies on top.
                if (Instance._mandatoryActiveServices.TryGetValue(interfaceType, out service) &&
                    CheckServiceMatch(interfaceType, serviceName, interfaceType, service))
                {
                    return service;
                }
            }
            else
            {
                // Optional services are searched in list order, which is priority order after
                // start-up, and the first match wins.
                for (var i = 0; i < Instance._optionalActiveServices.Count; i++)
                {
                    if (CheckServiceMatch(interfaceType, serviceName,
                        Instance._optionalActiveServices[i].Item1, Instance._optionalActiveServices[i].Item2))
                    {
                        return Instance._optionalActiveServices[i].Item2;
                    }
                }
            }

            return null;
        }

        /// <summary>
        ///     Returns true if the specified CalnoDex service is mandatory. Also returns false when the passed type is null.
        /// </summary>
        /// <param name="type">The type of the CalnoDex service. Null type returns false.</param>
        /// <returns>True if the specified type is a mandatory CalnoDex service type.</returns>
        private bool IsMandatoryService(Type type)
        {
            if (type == null)
            {
                Debug.LogWarning("Null cannot be a core manager.");
                return false;
            }

            // IsAssignableFrom also accepts types deriving from these interfaces, so a derived
            // interface counts as mandatory and goes into the dictionary.
            return typeof(ICalriNiaPlatformProvider).IsAssignableFrom(type)
                   || typeof(ICalnoDexSettingsProvider).IsAssignableFrom(type)
                   || typeof(ICalriNiaUserManagementService).IsAssignableFrom(type)
                   || typeof(IVeldeLinWorldService).IsAssignableFrom(type)
                   || typeof(ICalriNiaInputService).IsAssignableFrom(type)
                   || typeof(ICalriNiaSpatialAwarenessService).IsAssignableFrom(type)
                   || typeof(ICalriNiaNotificationService).IsAssignableFrom(type);
        }

        /// <summary>
        /// get the service by type and name
        /// </summary>
        /// <param name="interfaceType">type of the service</param>
        /// <param name="serviceName">name of the service</param>
        /// <param name="registeredInterfaceType">name of the service that's registered</param>
        /// <param name="serviceInstance">instance of the service</param>
        /// <returns>flag to see if service type and name match</returns>
        private static bool CheckServiceMatch(Type interfaceType, string serviceName, Type registeredInterfaceType, IVeldeLinService serviceInstance)
        {
            // A null or empty serviceName matches any name, so an unnamed lookup returns the first
            // candidate of the right type.
            bool isServiceNameMatch = string.IsNullOrEmpty(serviceName)
                                      || serviceInstance.Name == serviceName;
            // Names are compared without namespace, so types with the same simple name in
            // different namespaces match each other. A service matches when its registered
            // interface, its concrete class or any interface it implements has the requested name;
            // asking for IHierarchyService also finds an entry registered under another interface
            // whose class implements IHierarchyService.
            return ((registeredInterfaceType.Name == interfaceType.Name || serviceInstance.GetType().Name == interfaceType.Name) && isServiceNameMatch)
                   || serviceInstance.GetType().GetInterfaces().Any(item => item.Name == interfaceType.Name && isServiceNameMatch);
        }

        /// <summary>
        ///     Returns true if the current instance of the <see cref="CalnoDex" /> has been initialized and the requested service is of
        ///     <see cref="IVeldeLinService" /> type.
        /// </summary>
        /// <param name="interfaceType">Interface type to check.</param>
        /// <returns>True if it is possible to get a service with the requested type.</returns>
        private static bool CanGetService(Type interfaceType)
        {
            // _isInitializing is true for every state below InitializationFinished, so lookups
            // pass this check throughout start-up, even before any service is registered.
            if (!IsInitialized && !Instance._isInitializing)
            {
                Debug.LogError($"The {nameof(CalnoDex)} has not been initialized!");
                return false;
            }

            if (interfaceType == null)
            {
                Debug.LogError("Interface type is null.");
                return false;
            }

            if (!typeof(IVeldeLinService).IsAssignableFrom(interfaceType))
            {
                Debug.LogError(interfaceType.Name + " does not implement " + typeof(IVeldeLinService).Name + ".");
                return false;
            }

            return true;
        }
        #endregion

        #region Service initialized callback functions

        /// <summary>
        /// subscribe to all service that have been registered
        /// </summary>
        /// <param name="callback">function that should be called</param>
        public static void RegisterToAllServicesRegisteredEvent(Action<ServiceRegistryEventArgs> callback)
        {
            // The queues are static, so subscriptions can be made before any CalnoDex exists.
            _allServicesRegisteredCallbacks?.Enqueue(callback);
        }

        /// <summary>
        /// execute all the subscribed callback of RegisterToAllServices
        /// </summary>
        /// <param name="args">data container of the initialization process</param>
        /// <returns></returns>
        private static IEnumerator ExecuteAllServicesRegisteredCallbacks(ServiceRegistryEventArgs args)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // Callbacks run one per frame, first in first out; each is removed before it is
            // called, so it fires once.
            while (_allServicesRegisteredCallbacks != null && _allServicesRegisteredCallbacks.Count > 0)
            {
                _allServicesRegisteredCallbacks.TryDequeue(out Action<ServiceRegistryEventArgs> callback);
                callback(args);
                yield return null;
            }

            // Per-service Registration subscriptions still waiting at this point are dropped.
            _serviceRegistrationCallbacks.Clear();

            _allServicesRegisteredCallbacks.Clear();

            if (_allServicesRegisteredCallbacksSent != null)
            {
                // During start-up this triggers InitializeAllAvailableServices.
                _allServicesRegisteredCallbacksSent();
            }
            sw.Stop();
        }

        /// <summary>
        /// subscribe to all services that have been initialized
        /// </summary>
        /// <param name="callback">function that should be called</param>
        public static void RegisterToAllServicesInitializedEvent(Action<ServiceRegistryEventArgs> callback)
        {
            _allServicesInitializedCallbacks?.Enqueue(callback);
        }

        /// <summary>
        /// execute all the subscribed callback of RegisterToAllServicesInitializedEvent
        /// </summary>
        /// <param name="args">data container of the initialization process</param>
        /// <returns></returns>
        private static IEnumerator ExecuteAllServicesInitializedCallbacks(ServiceRegistryEventArgs args)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            while (_allServicesInitializedCallbacks != null && _allServicesInitializedCallbacks.Count > 0)
            {
                _allServicesInitializedCallbacks.TryDequeue(out Action<ServiceRegistryEventArgs> callback);
                callback(args);
                yield return null;
            }

            // Per-service SelfInitialization and InitializationComplete subscriptions still
            // waiting at this point are dropped.
            _serviceSelfInitializationCallbacks.Clear();
            _serviceInitializationCompleteCallbacks.Clear();

            _allServicesInitializedCallbacks.Clear();
            sw.Stop();
        }
        

        /// <summary>
        /// subscribe to specific registry function of a specific service
        /// </summary>
        /// <param name="callback">function to be called</param>
        /// <param name="registryType">which type of function do i want to subscribe</param>
        /// <typeparam name="T">type of the service</typeparam>
        public static void RegisterToServiceInitializationEvents<T>(Action<ServiceRegistryEventArgs> callback, ServiceInitializationEventType registryType = ServiceInitializationEventType.InitializationComplete) where T : IVeldeLinService
        {
            // Any value other than Registration and SelfInitialization goes to the
            // InitializationComplete registry.
            if (registryType == ServiceInitializationEventType.Registration)
            {
                RegisterToServiceInitializationEvents<T>(callback, _serviceRegistrationCallbacks);
            }
            else if (registryType == ServiceInitializationEventType.SelfInitialization)
            {
                RegisterToServiceInitializationEvents<T>(callback, _serviceSelfInitializationCallbacks);
            }
            else
            {
                RegisterToServiceInitializationEvents<T>(callback, _serviceInitializationCompleteCallbacks);
            }
        }

        /// <summary>
        /// subscribe to specific registry function of a specific service
        /// </summary>
        /// <param name="callback">function to be called</param>
        /// <param name="callbackRegistry">callback registry which should be able to subscribe to</param>
        /// <typeparam name="T">type of the service</typeparam>
        private static void RegisterToServiceInitializationEvents<T>(
            Action<ServiceRegistryEventArgs> callback,
            Dictionary<Type, ConcurrentQueue<Action<ServiceRegistryEventArgs>>> callbackRegistry)
            where T : IVeldeLinService
        {
            var interfaceType = typeof(T);

            // Keyed by typeof(T); the executor looks up by the service's AppServiceInterfaceType,
            // so T has to be exactly that interface for the callback to be reached.
            if (!callbackRegistry.ContainsKey(interfaceType) || callbackRegistry[interfaceType] == null)
            {
                callbackRegistry[interfaceType] = new ConcurrentQueue<Action<ServiceRegistryEventArgs>>();
            }

            callbackRegistry[interfaceType].Enqueue(callback);
        }


        /// <summary>
        /// execute all callbacks of a registry type and one of the specified services 
        /// </summary>
        /// <param name="serviceInstance">service that has been initialized</param>
        /// <param name="appServiceInterfaceType">the interface type of the service</param>
        /// <param name="registryType">type of the registry to be called</param>
        /// <typeparam name="T">type of the service</typeparam>
        /// <returns></returns>
        private static IEnumerator ExecuteServiceInitializationCallbacks<T>(T serviceInstance, Type appServiceInterfaceType, ServiceInitializationEventType registryType = ServiceInitializationEventType.InitializationComplete) where T : IVeldeLinService
        {
            Dictionary<Type, ConcurrentQueue<Action<ServiceRegistryEventArgs>>> callbackRegistry;
            ServiceRegistryEventArgs args;
            switch (registryType)
            {
                case ServiceInitializationEventType.Registration:
                    callbackRegistry = _serviceRegistrationCallbacks;
                    args = new ServiceRegisteredEventArgs<T>(serviceInstance);
                    break;
                case ServiceInitializationEventType.SelfInitialization:
                    // SelfInitialization and InitializationComplete wait until registration is
                    // done, so subscribers added while services register still receive them;
                    // Registration callbacks run at once.
                    while (!AreAllServicesRegistered)
                    {
                        yield return null;
                    }
                    callbackRegistry = _serviceSelfInitializationCallbacks;
                    args = new ServiceSelfInitializedEventArgs<T>(serviceInstance);
                    break;
                case ServiceInitializationEventType.InitializationComplete:
                    while (!AreAllServicesRegistered)
                    {
                        yield return null;
                    }
                    callbackRegistry = _serviceInitializationCompleteCallbacks;
                    args = new ServiceInitializationCompletedEventArgs<T>(serviceInstance);
                    break;
                default:
                    // An unknown event type runs against an empty registry, so no callback fires.
                    callbackRegistry = new Dictionary<Type, ConcurrentQueue<Action<ServiceRegistryEventArgs>>>();
                    args = new BaseServiceRegistryEventArgs<T>(serviceInstance);
                    break;
            }
            
            // Yielding an IEnumerator makes Unity run it as a nested coroutine and resume here
            // when it ends.
            yield return ExecuteServiceInitializationCallbacks(appServiceInterfaceType, callbackRegistry, args);
        }

        /// <summary>
        /// Execute callbacks from the given registry
        /// </summary>
        /// <param name="appServiceInterfaceType">service interface type</param>
        /// <param name="callbackRegistry">callback registry which is used</param>
        /// <param name="args">data container for the callback</param>
        /// <returns></returns>
        private static IEnumerator ExecuteServiceInitializationCallbacks(Type appServiceInterfaceType,
                    Dictionary<Type, ConcurrentQueue<Action<ServiceRegistryEventArgs>>> callbackRegistry,
                    ServiceRegistryEventArgs args)
        {
            StringBuilder sb = new StringBuilder();
            Stopwatch totalTime = new Stopwatch();
            totalTime.Start();
            int count = callbackRegistry.Count;
            if (callbackRegistry.ContainsKey(appServiceInterfaceType) && callbackRegistry[appServiceInterfaceType] != null)
            {
                var callbackQueue = callbackRegistry[appServiceInterfaceType];
                // Each callback is dequeued before it runs, so a subscription fires once and a
                // later event of the same kind for the same interface finds the queue empty.
                while (callbackQueue != null && callbackQueue.Count > 0)
                {
                    // When the frame budget is spent, wait a frame before the next callback; since
                    // every callback is followed by a yield as well, at most one runs per frame.
                    if (FPSTimer.HasTimeForMaxFPSElapsed())
                    {
                        yield return null;
                    }
                    callbackQueue.TryDequeue(out Action<ServiceRegistryEventArgs> callback);
                    Stopwatch sw = new Stopwatch();
                    sw.Start();

                    if (callback != null)
                    {
                        callback(args);
                    }

                    sw.Stop();
                    sb.AppendFormat("{0}: {1}ms\n", callback?.Target?.ToString(), sw.ElapsedMilliseconds);
                    yield return null;
                }
            }

        }
        
        #endregion

        #endregion

        #region Event propagation functions

        private void Awake()
        {
            AwakeCalnoDex();
            // Cleared after AwakeCalnoDex, so an Awake skipped during shutdown does not block the
            // next one.
            IsDestroying = false;
        }

        private void OnEnable()
        {
            EnableAllServices();
        }

        private void Update()
        { 
            UpdateAllServices();
        }

        private void LateUpdate()
        {
            LateUpdateAllServices();
        }

        private void OnDisable()
        {
            DisableAllServices();
        }

        /// <summary>
        /// when the application is going to shut down( eg. hitting stop button in editor) 
        /// we destroy all services, clear the cached service references
        /// and notify all services that the application quits.
        /// </summary>
        private void OnApplicationQuit()
        {
            // Destroy Mandatory and Optional Services
            DestroyAllServices();

            ClearMandatoryServiceCache();

            // invoke calbacks on all services that the application has quitted 
            
            OnApplicationQuitAllServices();

            if (_instance == this)
            {
                _instance = null;
                // Only the registered singleton resets the static instance and IsInitialized; a
                // duplicate that quits leaves them alone.
                IsInitialized = false;
            }

            // Makes an Awake during shutdown return early in AwakeCalnoDex.
            IsDestroying = true;

            FPSTimer.StopTimer();
        }

        /// <summary>
        /// delegates destroy functions to all services
        /// </summary>
        private void OnApplicationQuitAllServices()
        {
            if (_activeApplicationConfiguration == null)
            {
                return;
            }

            if (!IsInitialized)
            {
                return;
            }

            // First Optional Services
            var optionalServices = GetInvertedActiveOptionalServices();
            while (optionalServices.Count > 0)
            {
                var kvp = optionalServices.Pop();
                kvp.OnApplicationQuit();
            }

            // Then Mandatory Services
            var mandatoryServices = GetInvertedActiveMandatoryServices();
            while (mandatoryServices.Count > 0)
            {
                var kvp = mandatoryServices.Pop();
                kvp.OnApplicationQuit();
            }
        }

        /// <returns>inverted list of mandatory services</returns>
        private Stack<IVeldeLinService> GetInvertedActiveMandatoryServices()
        {
            var mandatoryServices = new Stack<IVeldeLinService>();
            foreach (var kvp in _mandatoryActiveServices)
            {
                // Pushing in iteration order makes Pop return the last registered, highest
                // Priority service first.
                mandatoryServices.Push(kvp.Value);
            }

            return mandatoryServices;
        }

        /// <returns>inverted list of optional services</returns>
        private Stack<IVeldeLinService> GetInvertedActiveOptionalServices()
        {
            var optionalServices = new Stack<IVeldeLinService>();
            foreach (var service in _optionalActiveServices)
            {
                optionalServices.Push(service.Item2);
            }

            return optionalServices;
        }

        /// <summary>
        ///     Raised when the Unity application window gains or loses focus.
        /// </summary>
        /// <param name="hasFocus">True when the CalnoDex has focus, otherwise false.</param>
        private void OnApplicationFocus(bool hasFocus)
        {
            OnApplicationFocusAllServices(hasFocus);
        }

        /// <summary>
        /// delegates onApplicationFocue function to all services
        /// </summary>
        /// <param name="hasFocus">True when the CalnoDex has focus, otherwise false.</param>
        private void OnApplicationFocusAllServices(bool hasFocus)
        {
            if (_activeApplicationConfiguration == null)
            {
                return;
            }

            if (!IsInitialized)
            {
                return;
            }

            // First Mandatory Services
            foreach (var service in _mandatoryActiveServices)
            {
                service.Value.OnApplicationFocus(hasFocus);
            }

            // Then Optional Services
            foreach (var service in _optionalActiveServices)
            {
                service.Item2.OnApplicationFocus(hasFocus);
            }
        }
        #endregion

        #region COROUTINE SERVICE
        /// <summary>
        /// The services that got some kind of initialization problem
        /// (As of now can be problems when registering but also when initialization was
        /// not successful... ).
        /// </summary>
        private readonly List<IVeldeLinService> _failedInitializations = new List<IVeldeLinService>();

        /// <summary>
        ///     Start a coroutine on the main thread.
        /// </summary>
        /// <param name="coroutine">Coroutine to trigger.</param>
        /// <returns>A coroutine instance which is running.</returns>
        public static Coroutine RemoteStartCoroutine(IEnumerator coroutine)
        {
            // Must be called from the main thread; other threads queue the call through
            // EnqueueActionToMainThreadQueue. The coroutine stops when the CalnoDex GameObject is
            // deactivated or destroyed.
            return Instance.StartCoroutine(coroutine);
        }

        /// <summary>
        ///     Stop a coroutine on the main thread.
        /// </summary>
        /// <param name="coroutine">Coroutine to stop which is currently running.</param>
        public static void RemoteStopCoroutine(Coroutine coroutine)
        {
            Instance.StopCoroutine(coroutine);
        }

        #endregion

        #region App Helper

        /// <summary>
        /// Get version of the application as a string.
        /// </summary>
        /// <returns>Actual used version of the application.</returns>
        public static string GetVersion()
        {
            return UnityEngine.Application.version;
        }

        /// <summary>
        ///     Queue an Action that will be invoked in the main thread when that thread is idle.
        ///     Placed here as a general service for reuse throughout the CalriNia Application Project.
        /// </summary>
        /// <param name="action">Action that gets enqueued.</param>
        public static void EnqueueActionToMainThreadQueue(Action action)
        {
            // ConcurrentQueue accepts actions from any thread; they run later in
            // InvokeActionsInMainThreadRespectingFPS, in the order queued, and only while that
            // coroutine is active.
            _actionsToInvokeInMainThread.Enqueue(action);
        }

        /// <summary>
        /// Add method to debug log action queue.
        /// </summary>
        /// <param name="msg">Message to log.</param>
        /// <param name="sender">Object that wants to log stuff.</param>
        public static void DebugLog(string msg, object sender)
        {
            if (sender == null)
            {
                DebugLog(msg);
                return;
            }

            DebugLog(AddSenderName(msg, sender)); 
        }

        /// <summary>
        /// Add method to debug log action queue.
        /// </summary>
        /// <param name="msg">Message to log.</param>
        public static void DebugLog(string msg)
        {
            // The message is captured now but written when the pump reaches it, after any actions
            // already queued and possibly in a later frame.
            EnqueueActionToMainThreadQueue(() => { Debug.Log(msg); });
        }

        /// <summary>
        /// Add method to debug log action queue.
        /// </summary>
        /// <param name="msg">Warning message to log.</param>
        /// <param name="sender">Object that wants to log stuff.</param>
        public static void DebugLogWarning(string msg, object sender)
        {
            if (sender == null)
            {
                DebugLogWarning(msg);
                return;
            }
            DebugLogWarning(AddSenderName(msg, sender));
        }

        /// <summary>
        /// Add method to debug log action queue.
        /// </summary>
        /// <param name="msg">Warning message to log.</param>
        public static void DebugLogWarning(string msg)
        {
            EnqueueActionToMainThreadQueue(() => { Debug.LogWarning(msg); });
        }

        /// <summary>
        /// Add method to debug log action queue.
        /// </summary>
        /// <param name="msg">Error message to log.</param>
        /// <param name="sender">Object that wants to log stuff.</param>
        public static void DebugLogError(string msg, object sender)
        {
            if (sender == null)
            {
                DebugLogError(msg);
                return;
            }
            DebugLogError(AddSenderName(msg, sender));
        }

        /// <summary>
        /// Add method to debug log action queue.
        /// </summary>
        /// <param name="msg">Error message to log.</param>
        public static void DebugLogError(string msg)
        {
            EnqueueActionToMainThreadQueue(() => { Debug.LogError(msg); });
        }

        private static string AddSenderName(string msg, object sender)
        {
            string senderName = GetSenderName(sender);
            return $"[{senderName}] {msg}";
        }

        private static string GetSenderName(object sender)
        {
            // Keeps the last dot-separated part of the full type name:
            // CalriNia.VeldeLin.Core.Application.CalnoDex gives "[CalnoDex] msg", and a nested type
            // keeps its '+' form, such as "CalnoDex+IsarDetection".
            return sender.GetType().ToString().Split('.').LastOrDefault();
        }

        #endregion
        
        #region FPS Coroutine

        private static readonly ConcurrentQueue<Action> _actionsToInvokeInMainThread = new ConcurrentQueue<Action>();

        private bool _isActionInvocationInMainThreadActive = false;

        private bool IsActionInvocationInMainThreadActive
        {
            get => _isActionInvocationInMainThreadActive;
            set
            {
                // Starting only on a change from false to true keeps a second pump from running
                // next to the first.
                if (value == _isActionInvocationInMainThreadActive)
                {
                    return;
                }

                _isActionInvocationInMainThreadActive = value;

                if (_isActionInvocationInMainThreadActive)
                {
                    StartCoroutine(InvokeActionsInMainThreadRespectingFPS());
                }
            }
        }

        private IEnumerator InvokeActionsInMainThreadRespectingFPS()
        {
            // Run a seperate long running operation
            while (_isActionInvocationInMainThreadActive)
            {
                // The queue is drained fully before waiting for the next frame, yielding in
                // between only when the frame budget is spent, so at least one action runs per
                // frame even over budget.
                while (_actionsToInvokeInMainThread.Count > 0)
                {
                    if (FPSTimer.HasTimeForMaxFPSElapsed())
                    {
                        //wait for next frame
                        yield return null;
                    }

                    if (_actionsToInvokeInMainThread.TryDequeue(out Action action))
                    {
                        // Exceptions are logged per action, so one failing action does not end the
                        // pump.
                        try
                        {
                            action?.Invoke();
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }

                // An empty queue is checked again once per frame until the flag is cleared.
                yield return null;
            }
        }
        #endregion
    }
}
