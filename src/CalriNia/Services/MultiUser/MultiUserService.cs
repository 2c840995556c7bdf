/*
 * Acts as the central multi-user networking service. It builds a mode handler, the managed
 * networking resources, a connection registry and a sub-service registry in either constructor,
 * then forwards most queries and commands to them and to the injected MultiUserModel. Initialize()
 * reads the app version, initializes the sub-services and sets a flag that
 * CheckIfAllServicesInitialized uses together with three setters (device model, display name, app
 * world) to report completion. Settings from the application settings provider are copied into the
 * local profile, and some port changes restart local mode. Sub-service callbacks come back through
 * the On... methods and are re-raised as public events, mostly through RunOnMainThread, while
 * Update, LateUpdate and Destroy drive and tear down the sub-services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using ExitGames.Client.Photon;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser.Modules;
using CalriNia.Services.MultiUser.Profiles;
using CalriNia.Services.MultiUser.SubServices;
using CalriNia.Services.MultiUser.SubServices.SessionHandler;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Zenject;

namespace CalriNia.Services.MultiUser
{
    /// <summary>
    /// The multi user service <see cref="IVeldeLinService"/>
    /// </summary>
    /// <seealso cref="IVeldeLinService" />
    public class MultiUserService : BaseVeldeLinService, ICalriNiaMultiUserService
    {
        #region Variables

        /// <summary>
        /// Cached settings provider, filled lazily by the SettingsProvider getter.
        /// </summary>
        private ICalnoDexSettingsProvider _settingsProvider;
        /// <summary>
        /// Filled by an `as` cast, so it is null when the profile is another type; many properties
        /// below dereference it without a check.
        /// </summary>
        private CalriNiaMultiUserServiceConfiguration _serviceConfigurationProfile;
        /// <summary>
        /// Destroy's final await only completes once this becomes true.
        /// </summary>
        public bool HasStoppedForShutdown;

        #endregion

        #region Properties

        //network config settings
        public string AppVersion { get; private set; }

        /// <summary>
        /// Like the other profile-backed properties, this needs a profile set through the
        /// two-argument constructor or Initialize(profile, type).
        /// </summary>
        public CalriNiaMultiUserAvatar AvatarPrefab => _serviceConfigurationProfile.AvatarPrefab;

        /// <summary>
        /// Injected by Zenject; Initialize(profile, type) subscribes to its PropertyChanged, so
        /// injection must happen before that call.
        /// </summary>
        [Inject] public MultiUserModel MultiUserModel;

        public ICalnoDexSettingsProvider SettingsProvider
        {
            get
            {
                // Looked up on first access only; later calls reuse the cached instance.
                if (_settingsProvider == null) _settingsProvider = CalnoDex.ApplicationSettingsProvider;
                return _settingsProvider;
            }
        }

        /// <summary>
        /// Exposes the same instance that Initialize(profile, type) may replace.
        /// </summary>
        public CalriNiaMultiUserServiceConfiguration ServiceConfigurationProfile => _serviceConfigurationProfile;

        /// <summary>
        /// Both configs are read from the current profile on every access, so replacing the profile
        /// changes what they return.
        /// </summary>
        public MultiUserCloudProfile CloudConfig => _serviceConfigurationProfile.MultiUserCloudConfig;
        public MultiUserLocalProfile LocalConfig => _serviceConfigurationProfile.MultiUserLocalConfig;

        /// <summary>
        /// Forwards to the sub-service registry that CreateServices builds, so it is available
        /// right after construction.
        /// </summary>
        public TransformSyncSubService TransformSync => _subServices.TransformSync;
        public LocalReferenceRegistrySyncSubService ReferenceRegistrySync => _subServices.ReferenceRegistrySync;
        public LocalUserSyncSubService UserSync => _subServices.UserSync;
        /// <summary>
        /// Read through the mode-based registry, so the handler returned follows the active mode's
        /// sub-service set.
        /// </summary>
        public BaseSessionHandler SessionHandler => SubServiceRegistry.SessionHandler;

        /// <summary>
        /// Forwards to the same sub-service registry as the sync properties above.
        /// </summary>
        public ControllerSharingSubService ControllerSharing => _subServices.ControllerSharing;

        /// <summary>
        /// Hard cast: throws InvalidCastException if the local set's session handler is not a
        /// LocalSessionHandler.
        /// </summary>
        public LocalSessionHandler LocalSessionHandler => (LocalSessionHandler) LocalSubServices.SessionHandler;

        /// <summary>
        /// Gets or sets the network connection registry.
        /// </summary>
        /// <value>
        /// The network connection registry.
        /// </value>
        public NetworkConnectionRegistry NetworkConnectionRegistry { get; private set; }

        /// <summary>
        /// Gets the user registry.
        /// </summary>
        /// <value>
        /// The user registry.
        /// </value>
        public UserRegistry UserRegistry => MultiUserModel.UserRegistry;

        /// <summary>
        /// Like UserRegistry, this is owned by the injected model, not by this service.
        /// </summary>
        public NetworkReferenceRegistry NetworkReferenceRegistry => MultiUserModel.NetworkReferenceRegistry;

        /// <summary>
        /// Gets the mode.
        /// </summary>
        /// <value>
        /// The mode.
        /// </value>
        public MultiUserMode Mode => MultiUserModel.Mode;

        /// <summary>
        /// Read live from the model, so it reflects the latest role the model holds.
        /// </summary>
        public MultiUserRole Role => MultiUserModel.Role;

        /// <summary>
        /// Gets the connection status.
        /// </summary>
        /// <value>
        /// The connection status.
        /// </value>
        public ConnectionState ConnectionState => MultiUserModel.ConnectionState;

        /// <summary>
        /// Starting and stopping state live in the mode handler, not in the model.
        /// </summary>
        public bool IsStarting => _modeHandler.IsStarting;

        public bool IsStopping => _modeHandler.IsStopping;

        /// <summary>
        /// True while the mode handler is either starting or stopping a mode.
        /// </summary>
        public bool IsReInitializing => IsStarting || IsStopping;

        public bool IsHost => MultiUserModel.IsHost;

        public bool IsClient => MultiUserModel.IsClient;

        /// <summary>
        /// Indicates we are currently running a local session.
        /// </summary>
        public bool IsLocalSession => MultiUserModel.IsLocalSession;

        /// <summary>
        /// Indicates we are currently running a cloud session.
        /// </summary>
        public bool IsCloudSession => MultiUserModel.IsCloudSession;

        /// <summary>
        /// Gets the host identifier.
        /// </summary>
        /// <value>
        /// The host identifier.
        /// </value>
        public int HostId => MultiUserModel.HostId;

        /// <summary>
        /// Gets or sets the file transfer port range.
        /// </summary>
        /// <value>The file transfer port range.</value>
        public PortRange FileTransferPortRange
        {
            // The range is stored in the local profile, so the setter writes straight into
            // LocalConfig.
            get => LocalConfig.FileTransferPortRange;
            private set => LocalConfig.FileTransferPortRange = value;
        }

        /// <summary>
        /// Gets or sets the local port.
        /// </summary>
        /// <value>
        /// The local port.
        /// </value>
        public int LocalServerPort
        {
            // Backed by the local profile's connection port.
            get => LocalConfig.LocalConnectionPort;
            private set => LocalConfig.LocalConnectionPort = value;
        }

        /// <summary>
        /// Gets or sets the local broadcast port
        /// </summary>
        /// <value>
        /// The local port.
        /// </value>
        public int LocalBroadCastPort
        {
            // Backed by the local profile's broadcast port.
            get => LocalConfig.BroadCastPort;
            private set => LocalConfig.BroadCastPort = value;
        }

        /// <summary>
        /// Gets the number of maximum allowed concurrent sessions.
        /// </summary>
        /// <value>
        /// The number of maximum allowed concurrent sessions.
        /// </value>
        public int MaxPortForMultiInstances => LocalConfig.MaxPortForMultiInstances;

        /// <summary>
        /// Mirrors the model value that UpdateLocalConnectionId writes.
        /// </summary>
        public int LocalConnectionId => MultiUserModel.LocalConnectionId;

        /// <summary>
        /// Taken from whichever session handler is active for the current mode.
        /// </summary>
        public SessionInfo CurrentSessionInfo => SessionHandler.CurrentSession;

        /// <summary>
        /// Read from the profile, which ChangeDisplayName writes.
        /// </summary>
        public string DisplayName => _serviceConfigurationProfile.DisplayName;

        /// <summary>
        /// Set through SetDeviceModel, which also feeds the readiness check.
        /// </summary>
        public DeviceModel DeviceModel { get; private set; }
        /// <summary>
        /// Set through SetAppWorldReference, which also feeds the readiness check.
        /// </summary>
        public Transform AppWorld { get; private set; }


        /// <summary>
        /// Created once in CreateServices and handed this service.
        /// </summary>
        public ManagedNetworkingResources ManagedNetworkingResources { get; private set; }

        /// <summary>
        /// One serializer per thread, filled on demand by GetSerializationProvider under a lock on
        /// this dictionary.
        /// </summary>
        private readonly Dictionary<Thread, BinarySerializationProvider> _serializationProviders =
            new Dictionary<Thread, BinarySerializationProvider>();

        #endregion

        #region Construction and Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiUserService"/> class.
        /// </summary>
        public MultiUserService() => CreateServices();

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiUserService"/> class.
        /// </summary>
        /// <param name="profile">The configuration profile.</param>
        /// <param name="appServiceInterfaceType"></param>
        public MultiUserService(BaseCalnoDexServiceConfiguration profile,
            System.Type appServiceInterfaceType)
            : base(profile, appServiceInterfaceType)
        {
            // Null when the profile is not a CalriNiaMultiUserServiceConfiguration.
            _serviceConfigurationProfile = profile as CalriNiaMultiUserServiceConfiguration;
            // Runs after the cast, so the sub-objects are built with the profile already set.
            CreateServices();
        }

        public void Initialize(BaseCalnoDexServiceConfiguration profile,
            System.Type appServiceInterfaceType)
        {
            // Replaces any profile set by the constructor.
            _serviceConfigurationProfile = profile as CalriNiaMultiUserServiceConfiguration;
            // Calling this method twice subscribes the handler twice, so each visibility change
            // would be handled twice.
            MultiUserModel.PropertyChanged += MultiUserModel_PropertyChanged;
            // Hands the raw profile and interface type on to InitializeProfile.
            InitializeProfile(profile, appServiceInterfaceType);
        }

        private void CreateServices()
        {
            // Mode handler first, then resources, connection registry and sub-services, each
            // receiving this service.
            _modeHandler = new ModeHandler(this);
            ManagedNetworkingResources = new ManagedNetworkingResources(this);

            NetworkConnectionRegistry = new NetworkConnectionRegistry(this);
            _subServices = new SubServiceRegistry(this);
        }

        protected override void Initialize()
        {
            // Settings syncing waits for the all-services-initialized callback, so the settings
            // provider is not touched during this call.
            CalnoDex.RegisterToAllServicesInitializedEvent(App_AllServicesInitialized);
            // An empty or whitespace version keeps CheckIfAllServicesInitialized from ever
            // completing.
            AppVersion = CalnoDex.GetVersion();

            // Sub-services are initialized before the profile's sanity check runs.
            _subServices.Initialize();

            _serviceConfigurationProfile.RunSanityCheck();

            // This method does not call CheckIfAllServicesInitialized itself; completion is only
            // checked from the three setters, so the last of them must run after this flag is set.
            _isInitializationCalled = true;
            OnLocalSessionInitialized();
        }

        /// <summary>
        /// Raised directly on the calling thread.
        /// </summary>
        public void OnLocalSessionInitialized() => LocalSessionInitialized?.Invoke();

        #endregion

        #region Settings

        /// <summary>
        /// Subscribes to later settings changes, then applies the current settings once.
        /// </summary>
        private void App_AllServicesInitialized(CalnoDex.ServiceRegistryEventArgs obj)
        {
            SettingsProvider.SettingsDataChanged += SettingsProvider_SettingsChanged;
            UpdateSettings();
        }

        private void SettingsProvider_SettingsChanged(IParsedSettingsContainer container, bool isDirty)
        {
            // Only multi-user containers matter here; the isDirty flag is not used.
            if (!container.IsMultiUserSettings)
                return;


            // Re-reads all multi-user settings rather than only the changed value.
            UpdateSettings();
        }

        /// <summary>
        /// Compares each setting with the stored value and only applies differences; for example, a
        /// broadcast port going from 5000 to 5001 in local mode stores 5001 and restarts the mode,
        /// while a connection port change is only stored.
        /// </summary>
        private void UpdateSettings()
        {
            // Settings are read fresh from the provider on every call.
            var settings = SettingsProvider.GetMultiUserSettings();

            var connectionPort = settings.ConnectionPort;
            // Only the stored port is written; no mode restart follows from this setting.
            if (LocalServerPort != connectionPort) UpdateConnectionPort(connectionPort);

            var broadCastPort = settings.BroadCastPort;
            // A changed broadcast port restarts local mode through UpdateBroadcastPort.
            if (LocalBroadCastPort != broadCastPort) UpdateBroadcastPort(broadCastPort);

            var maxPort = settings.ConnectionPortMax;
            // A changed upper port limit also restarts local mode.
            if (MaxPortForMultiInstances != maxPort) UpdateMaxConnectionPort(maxPort);

            var minRange = settings.FileRangeMin;
            var maxRange = settings.FileRangeMax;
            // Both bounds are combined into one range so a change to either bound is applied as a
            // whole.
            var fileRange = new PortRange(minRange, maxRange);
            // The range is only stored; no restart follows.
            if (FileTransferPortRange != fileRange) UpdateFileTransferPortRange(fileRange);
        }

        #endregion

        /// <summary>
        /// Registration is owned by the model's reference registry.
        /// </summary>
        public void RegisterNewNetworkIds(SharedNetworkIdInfo requestInfo)
        {
            NetworkReferenceRegistry.RegisterNewNetworkIds(requestInfo);
        }

        /// <summary>
        /// The two lists are passed through unchanged to the registry.
        /// </summary>
        public void RegisterNewNetworkIds(IReadOnlyList<GameObject> gameObjects, IReadOnlyList<uint> networkIds)
        {
            CalnoDex.DebugLog("Registering network ids.", this);
            NetworkReferenceRegistry.RegisterNewNetworkIds(gameObjects, networkIds);
        }

        /// <summary>
        /// Returns false with a null-or-default out value whenever the registry has no entry.
        /// </summary>
        public bool TryGetReferenceById(uint networkId, out GameObject gameObject)
        {
            return NetworkReferenceRegistry.TryGetGameObject(networkId, out gameObject);
        }

        /// <summary>
        /// Reverse lookup on the same registry as TryGetReferenceById.
        /// </summary>
        public bool TryGetIdByReference(GameObject gameObject, out uint networkId)
        {
            return NetworkReferenceRegistry.TryGetId(gameObject, out networkId);
        }

        /// <summary>
        /// Uninitialized and unknown modes give an empty array; for example, in cloud mode with
        /// players 1, 2 and 5 where the local player is 1, this returns {2, 5}.
        /// </summary>
        public int[] GetAllOtherUserIds()
        {
            switch (Mode)
            {
                case MultiUserMode.Uninitialized:
                    return Array.Empty<int>();
                case MultiUserMode.Local:
                    // Local mode uses the connection IDs of the registry's persistent connections.
                    return GetAllPersistentConnectionIds();
                case MultiUserMode.Cloud:
                    // PlayerListOthers excludes the local player, so only remote actor numbers are
                    // returned.
                    return PhotonNetwork.PlayerListOthers.Select(p => p.ActorNumber).ToArray();
                default:
                    return Array.Empty<int>();
            }
        }

        private int[] GetAllPersistentConnectionIds()
        {
            // Builds a fresh array on each call from the persistent connections.
            return NetworkConnectionRegistry.PersistentConnections.Select(c => c.ConnectionId).ToArray();
        }

        public void CloseConnection(NetworkConnection connection)
        {
            // Only logs; the connection, even when null, is still handed to the registry.
            if (connection == null)
                DebugLogWarning("No connection available.");

            // Closing itself is done by the connection registry.
            NetworkConnectionRegistry.CloseConnection(connection);
        }

        private void UpdateBroadcastPort(int newPort)
        {
            // Written before the restart so the restarted mode reads the new port.
            LocalConfig.BroadCastPort = newPort;
            if (Mode == MultiUserMode.Local) _modeHandler.RestartCurrentMode();
        }

        /// <summary>
        /// Public and store-only: the new port takes effect the next time local mode starts.
        /// </summary>
        public void UpdateConnectionPort(int newPort)
        {
            // Goes through the private setter, which writes LocalConfig.LocalConnectionPort.
            LocalServerPort = newPort;
        }

        /// <summary>
        /// Stored first so the restarted local mode reads the new maximum.
        /// </summary>
        private void UpdateMaxConnectionPort(int newPort)
        {
            LocalConfig.MaxPortForMultiInstances = newPort;

            // Only local mode is restarted; cloud mode does not use this value.
            if (Mode == MultiUserMode.Local) _modeHandler.RestartCurrentMode();
        }

        private void UpdateFileTransferPortRange(PortRange newRange)
        {
            // Stored only; active transfers are not restarted here.
            LocalConfig.FileTransferPortRange = newRange;
        }

        /// <summary>
        /// Every call replaces the reference, but only the first one counts towards the readiness
        /// check.
        /// </summary>
        public void SetAppWorldReference(Transform appWorld)
        {
            AppWorld = appWorld;

            if (!_appWorldWasSet)
            {
                _appWorldWasSet = true;
                // Completion fires only if all other readiness conditions already hold.
                CheckIfAllServicesInitialized();
            }
        }

        /// <summary>
        /// Same pattern as SetAppWorldReference: every call replaces the model, only the first
        /// feeds the readiness check.
        /// </summary>
        public void SetDeviceModel(DeviceModel deviceModel)
        {
            DeviceModel = deviceModel;

            if (!_platformWasSet)
            {
                _platformWasSet = true;
                CheckIfAllServicesInitialized();
            }
        }

        #region File Syncing

        public void StartMovingSmooth(Transform transform)
        {
            // Passed straight to the transform sync sub-service with no session check, unlike the
            // Sync... methods below.
            TransformSync.StartMovingSmooth(transform);
        }

        public void StartMovingSmooth(ICollection<Transform> transforms)
        {
            // Collection overload of the single-transform call.
            TransformSync.StartMovingSmooth(transforms);
        }

        public void EndMovingSmooth(Transform transform)
        {
            // Ends the smooth move started by StartMovingSmooth for the same transform.
            TransformSync.EndMovingSmooth(transform);
        }

        public void EndMovingSmooth(ICollection<Transform> transforms)
        {
            // Collection overload of the single-transform call.
            TransformSync.EndMovingSmooth(transforms);
        }

        public void SynchronizeTransforms(SceneFileInfo sceneFileInfo)
        {
            // Outside a session this is a no-op.
            if (!IsInSession) return;
            // Syncs the transforms described by the scene file info.
            TransformSync.SynchronizeTransforms(sceneFileInfo);
        }

        public void SyncTransformHard(Transform transform)
        {
            // Outside a session this is a no-op.
            if (!IsInSession) return;
            TransformSync.SyncTransformHard(transform);
        }

        public void SyncTransformsHard(ICollection<Transform> transforms)
        {
            // Outside a session this is a no-op.
            if (!IsInSession) return;
            TransformSync.SyncTransformsHard(transforms);
        }

        /// <summary>
        /// No session check here; the remote-functions sub-service receives the call as is.
        /// </summary>
        public void RemoteMethod(Component component, string method, params object[] args)
        {
            _subServices.RemoteFunctions.RemoteMethod(component, method, args);
        }

        public void OnBroadcastSessionAdded(SessionInfo sessionInfo)
        {
            // Handed to RunOnMainThread instead of being invoked on the caller's thread.
            RunOnMainThread(() => SessionAdded?.Invoke(sessionInfo));
        }

        public void OnBroadcastSessionRemoved(SessionInfo sessionInfo)
        {
            // Same main-thread path as OnBroadcastSessionAdded.
            RunOnMainThread(() => SessionRemoved?.Invoke(sessionInfo));
        }

        public void OnBroadcastSessionChanged(SessionInfo sessionInfo)
        {
            // Same main-thread path as OnBroadcastSessionAdded.
            RunOnMainThread(() => SessionChanged?.Invoke(sessionInfo));
        }

        public void OnBroadcastSessionCleared()
        {
            // Clears the listed sessions for subscribers through the same main-thread path.
            RunOnMainThread(() => SessionListCleared?.Invoke());
        }


        #endregion

        #region Local Session Management

        /// <summary>
        /// Unlike its neighbours, this raises the event directly on the calling thread.
        /// </summary>
        public void OnCreateSessionFailed()
        {
            CreateSessionFailed?.Invoke();
        }

        /// <summary>
        /// Raised through RunOnMainThread.
        /// </summary>
        public void OnSessionCreated(SessionInfo sessionInfo)
        {
            RunOnMainThread(() => SessionCreated?.Invoke(sessionInfo));
        }

        public void OnSessionClosed()
        {
            // Both steps share one action, so SessionClosed subscribers run before the mode
            // restart starts.
            RunOnMainThread(() =>
            {
                SessionClosed?.Invoke();
                _modeHandler.RestartCurrentMode();
            });
        }

        /// <summary>
        /// Raised directly on the calling thread.
        /// </summary>
        public void OnReceivedJoinSessionRequest(SessionJoinRequest request)
        {
            ReceivedJoinSessionRequest?.Invoke(request);
        }

        public void OnTempConnectionLostAfterJoinRequest()
        {
            // Raised through RunOnMainThread.
            RunOnMainThread(() => LostConnectionOnPendingJoinRequest?.Invoke());
        }

        public void OnJoinRequestPending(SessionInfo sessionInfo)
        {
            // Raised through RunOnMainThread.
            RunOnMainThread(() => JoinRequestPending?.Invoke(sessionInfo));
        }

        public void OnSessionJoined(SessionInfo sessionInfo)
        {
            // Raised through RunOnMainThread.
            RunOnMainThread(() => { SessionJoined?.Invoke(sessionInfo); });
        }

        public void OnSessionJoinFailed(SessionJoinResponseType responseType)
        {
            // The response type is passed on unchanged to the failure event.
            RunOnMainThread(() => { JoinSessionFailed?.Invoke(responseType); });
        }

        /// <summary>
        /// async void: callers cannot await it, and after Destroy has set the shutdown flag the
        /// event is not raised at all.
        /// </summary>
        public async void OnDisconnectedFromSession()
        {
            if (_isShutDown)
                return;

            // Resumes on the main thread before logging and raising the event.
            await UniTask.SwitchToMainThread();

            CalnoDex.DebugLog("Raised Disconnected Event", this);
            DisconnectedFromSession?.Invoke();
        }

        #endregion

        #region Multi User Commands

        /// <summary>
        /// Creates a new multi user session.
        /// </summary>
        public void CreateSession()
        {
            // Session creation is fully handled by the active mode's session handler.
            SessionHandler.CreateSession();
        }

        public void RequestJoinSession(SessionInfo sessionInfo)
        {
            // Users from any earlier session are cleared before the join request goes out.
            UserRegistry.Clear();
            SessionHandler.RequestJoinSession(sessionInfo);
        }

        /// <summary>
        /// Cancels the current pending join session request.
        /// </summary>
        public void CancelJoinSession()
        {
            // Forwarded to the active session handler.
            SessionHandler.CancelJoinSession();
        }

        /// <summary>
        /// Leaves a multi user session.
        /// </summary>
        public void LeaveSession()
        {
            // Forwarded to the active session handler.
            SessionHandler.LeaveSession();
        }

        /// <summary>
        /// Closes a multi user session. Already connected and persisted clients will be forced to leave
        /// </summary>
        public void CloseSession()
        {
            // Forwarded to the active session handler.
            SessionHandler.CloseSession();
        }

        public void ReleaseNetworkIds(IReadOnlyList<uint> networkIds)
        {
            // Goes through the mode-based registry, while RequestAndReserveNetworkIdentities uses
            // the ReferenceRegistrySync property.
            SubServiceRegistry.ReferenceRegistrySync.ReleaseIds(networkIds);
        }

        public void RequestAndReserveNetworkIdentities(SharedNetworkIdInfo networkIdInfo)
        {
            // Reservation is done by the reference registry sync sub-service.
            ReferenceRegistrySync.RequestAndReserveNetworkIdentities(networkIdInfo);
        }

        #endregion

        #region Events

        public void OnModeChanged()
        {
            // Logs both the new and the previous mode from the model.
            var message = $"Changed to new mode: {Mode}. Last mode was: {MultiUserModel.LastMode}.";
            DebugLog(message);

            // Mode is read when the action runs, so if the mode changes again first, handlers
            // receive the newer value.
            RunOnMainThread(() => { ModeChanged?.Invoke(Mode); });
        }

        public void OnConnectionStateChanged()
        {
            // ConnectionState is likewise read when the action runs, not when this method is
            // called.
            RunOnMainThread(() => ConnectionStateChanged?.Invoke(ConnectionState));
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Completion needs all five conditions; for example, with Initialize done and device model
        /// and app world set but no ChangeDisplayName call yet, this returns early until the first
        /// display name arrives.
        /// </summary>
        private void CheckIfAllServicesInitialized()
        {
            if (!_isInitializationCalled) return;
            if (!_platformWasSet) return;
            if (!_displayNameWasSet) return;
            if (!_appWorldWasSet) return;
            if (string.IsNullOrWhiteSpace(AppVersion)) return;

            OnInitializationCompletedSuccessfully();
        }

        #endregion Helpers

        #region Specific State Handling

        #region Local Mode Only

        public void UpdateClientDisconnectedFromHost(int connectionId)
        {
            // Null-conditional, so the call is skipped while no mode-based registry exists.
            SubServiceRegistry?.UpdateClientDisconnectedFromHost(connectionId);
        }

        public void UpdateLocalConnectionId(int newId)
        {
            // The model stores the ID that LocalConnectionId later returns.
            MultiUserModel.UpdateLocalConnectionId(newId);
        }

        #endregion Local Mode Only

        public void UpdateConnectionState(ConnectionState newState)
        {
            // Only updates the model; OnConnectionStateChanged is what raises the event.
            MultiUserModel.UpdateConnectionState(newState);
        }

        /// <summary>
        /// Each thread gets its own provider, created on first request and reused afterwards.
        /// </summary>
        public BinarySerializationProvider GetSerializationProvider()
        {
            // The Thread object itself is the dictionary key.
            var threadId = System.Threading.Thread.CurrentThread;

            // The lock guards the dictionary against concurrent lookups and inserts from several
            // threads.
            lock (_serializationProviders)
            {
                if (!_serializationProviders.TryGetValue(threadId, out var provider))
                {
                    provider = new BinarySerializationProvider();
                    _serializationProviders.Add(threadId, provider);
                }

                return provider;
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets the shut down state. If true the service was destroyed
        /// </summary>
        public bool IsShutDown => _isShutDown;

        #endregion

        #region variables

        /// <summary>
        /// Set at the start of Destroy and checked by Destroy, LateUpdate and
        /// OnDisconnectedFromSession.
        /// </summary>
        private bool _isShutDown;
        /// <summary>
        /// Set at the end of Initialize(); the first readiness condition.
        /// </summary>
        private bool _isInitializationCalled;
        /// <summary>
        /// Set on the first SetDeviceModel call.
        /// </summary>
        private bool _platformWasSet;
        /// <summary>
        /// Set on the first SetAppWorldReference call.
        /// </summary>
        private bool _appWorldWasSet;
        /// <summary>
        /// Set on the first ChangeDisplayName call.
        /// </summary>
        private bool _displayNameWasSet;

        /// <summary>
        /// Built in CreateServices and used for every sub-service lookup.
        /// </summary>
        private SubServiceRegistry _subServices;
        /// <summary>
        /// Built in CreateServices; owns starting, stopping and restarting of modes.
        /// </summary>
        private ModeHandler _modeHandler;


        #endregion

        /// <summary>
        /// Local mode asks the connection registry; cloud mode checks the other players' actor
        /// numbers, so the local player's own number gives false; any other mode gives false.
        /// </summary>
        public bool CheckIfPersistentIdExists(int id)
        {
            switch (Mode)
            {
                case MultiUserMode.Local:
                    return NetworkConnectionRegistry.CheckIfPersistentIdExists(id);
                case MultiUserMode.Cloud:
                    return PhotonNetwork.PlayerListOthers.Any(p => p.ActorNumber == id);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Raised through OnModeChanged on the main-thread path.
        /// </summary>
        public event Action<MultiUserMode> ModeChanged;
        /// <summary>
        /// Raised through OnConnectionStateChanged on the main-thread path.
        /// </summary>
        public event Action<ConnectionState> ConnectionStateChanged;


        #region SubServices

        /// <summary>
        /// Sub-service set for the current mode; the null checks elsewhere allow for it being
        /// absent.
        /// </summary>
        public ModeBasedSubServices SubServiceRegistry => _subServices.SubServices;

        /// <summary>
        /// Local-mode sub-services, reachable whatever the active mode is.
        /// </summary>
        public LocalSubServices LocalSubServices => _subServices.LocalSubServices;

        /// <summary>
        /// Cloud-mode sub-services, reachable whatever the active mode is.
        /// </summary>
        public CloudSubServices CloudSubServices => _subServices.CloudSubServices;

        public HierarchySyncSubService HierarchySync => _subServices.HierarchySync;

        /// <summary>
        /// Same file-sharing sub-service that OnFileSharingServiceStopped reports.
        /// </summary>
        public FileSharing.BaseFileSharingSubService FileSharing => _subServices.FileSharing;

        /// <summary>
        /// Gates the sync, kick, display-name and avatar calls and LateUpdate.
        /// </summary>
        public bool IsInSession => MultiUserModel.IsInSession;

        /// <summary>
        /// Read straight from the model.
        /// </summary>
        public bool IsClosingSession => MultiUserModel.IsClosingSession;

        #endregion


        #region Events

        /// <summary>
        /// Raised from OnUpdatedBroadCastSenders.
        /// </summary>
        public event Action<List<SerializedIpAddress>> LocalIpAddressesUpdated;
        /// <summary>
        /// Carries the tree network ID and the sender ID.
        /// </summary>
        public event Action<uint, int> HierarchyPropertyStatesRequested;
        /// <summary>
        /// Carries the tree network ID, the property type index and changed values keyed by ID.
        /// </summary>
        public event Action<uint, int, Dictionary<uint, byte[]>> ReceivedHierarchyPropertyChanges;
        /// <summary>
        /// Raised at the end of Initialize().
        /// </summary>
        public event Action LocalSessionInitialized;
        /// <summary>
        /// Raised from OnRemoteContentChanged.
        /// </summary>
        public event Action<FileSharing.RemoteModelData[]> SharedContentUpdated;
        public event Action<FileSharing.RemoteModelData> RemovedRemoteContent;
        public event Action<FileSharing.RemoteModelData> TransformSyncRequested;
        /// <summary>
        /// Carries the shared content's raw bytes.
        /// </summary>
        public event Action<FileSharing.RemoteModelData, byte[]> ReceivedSharedContentData;
        /// <summary>
        /// Carries the shared content's transfer progress value.
        /// </summary>
        public event Action<FileSharing.RemoteModelData, float> ReceivedSharedContentProgress;

        /// <summary>
        /// Raised from OnReceivedSharedContentFromCloud.
        /// </summary>
        public event Action<FileSharing.RemoteModelData, FileSharing.SharedContentRequest>
            ReceivedSharedContentFromCloud;

        /// <summary>
        /// Raised from OnFileSharingServiceStopped.
        /// </summary>
        public event Action<FileSharing.BaseFileSharingSubService> FileSharingServiceStopped;

        /// <summary>
        /// These user events are raised by the On... methods below, only ClientLeftSession on the
        /// main thread.
        /// </summary>
        public event Action ReceivedUserState;
        public event Action<User> ClientJoinedSession;
        public event Action<User> ClientLeftSession;
        public event Action<User> ClientDisplayNameChanged;

        /// <summary>
        /// Session discovery and lifecycle events, raised by the On... methods above.
        /// </summary>
        public event Action<SessionInfo> SessionChanged;
        public event Action<SessionInfo> SessionAdded;
        public event Action<SessionInfo> SessionRemoved;
        public event Action SessionListCleared;
        public event Action CreateSessionFailed;
        public event Action<SessionInfo> SessionCreated;
        public event Action SessionClosed;
        public event Action<SessionJoinRequest> ReceivedJoinSessionRequest;
        public event Action LostConnectionOnPendingJoinRequest;
        public event Action<SessionInfo> JoinRequestPending;
        public event Action<SessionInfo> SessionJoined;
        public event Action<SessionJoinResponseType> JoinSessionFailed;
        public event Action DisconnectedFromSession;

        public void OnReceivedUserState()
        {
            // Raised directly on the calling thread.
            ReceivedUserState?.Invoke();
        }

        public void OnClientJoinedSession(User user)
        {
            // Raised directly on the calling thread.
            ClientJoinedSession?.Invoke(user);
        }

        /// <summary>
        /// async void: switches to the main thread before raising, so callers cannot await it.
        /// </summary>
        public async void OnClientLeftSession(User user)
        {
            await UniTask.SwitchToMainThread();

            ClientLeftSession?.Invoke(user);
        }

        public void OnClientDisplayNameChanged(User user)
        {
            // Raised directly on the calling thread.
            ClientDisplayNameChanged?.Invoke(user);
        }

        public void ChangeDisplayName(string newName)
        {
            // Stored in the profile before anything else, so DisplayName reflects it even outside
            // a session.
            _serviceConfigurationProfile.DisplayName = newName;

            // The first name set, even an empty one, satisfies this readiness condition.
            if (!_displayNameWasSet)
            {
                _displayNameWasSet = true;
                CheckIfAllServicesInitialized();
            }

            // Outside a session the new name is only stored locally.
            if (!IsInSession) return;

            // Guards against a missing mode-based registry before reaching the user sync
            // sub-service.
            if (SubServiceRegistry != null)
                UserSync.ChangeDisplayName(newName);
        }

        public void UpdateIsAvatarVisible(bool isAvatarVisible)
        {
            // Writes the profile only when the value differs.
            if (isAvatarVisible != _serviceConfigurationProfile.ShowAvatar)
                _serviceConfigurationProfile.ShowAvatar = isAvatarVisible;

            // Outside a session the visibility is only stored in the profile.
            if (!IsInSession) return;

            if (SubServiceRegistry != null)
                UserSync.UpdateIsAvatarVisible(isAvatarVisible);
        }

        /// <summary>
        /// Private; reached only from MultiUserModel_PropertyChanged.
        /// </summary>
        private void UpdateIsAvatarNameVisible(bool isAvatarNameVisible)
        {
            // Writes the profile only when the value differs.
            if (isAvatarNameVisible != _serviceConfigurationProfile.ShowAvatarName)
                _serviceConfigurationProfile.ShowAvatarName = isAvatarNameVisible;

            if (!IsInSession) return;

            if (SubServiceRegistry != null)
                UserSync.UpdateIsAvatarNameVisible(isAvatarNameVisible);
        }

        public void KickUser(User user)
        {
            // Kicking does nothing outside a session.
            if (!IsInSession) return;

            UserSync.KickUser(user);
        }

        #endregion

        #region Mode

        /// <summary>
        /// Runs through the log / connection setup (subservices), based on the selected mode.
        /// </summary>
        /// <param name="newMode">The new mode to switch your application into.</param>
        public void ChangeMode(MultiUserMode newMode)
        {
            // Switching is handled by the mode handler.
            _modeHandler.SwitchMode(newMode);
        }

        /// <summary>
        /// async void: resumes on the main thread before restarting, unlike the internal restarts
        /// in the port updates.
        /// </summary>
        public async void RestartCurrentMode()
        {
            await UniTask.SwitchToMainThread();
            _modeHandler.RestartCurrentMode();
        }

        public void UpdateStopFlag(bool isStopping)
        {
            // Forwarded to the mode handler, whose flags back IsStarting and IsStopping.
            _modeHandler.UpdateStopFlag(isStopping);
        }

        public void UpdateMode(MultiUserMode newMode)
        {
            // Writes the model; OnModeChanged is what raises ModeChanged.
            MultiUserModel.UpdateMode(newMode);
        }

        public void UpdateRestartFlag(bool isRestarting)
        {
            // Forwarded to the mode handler.
            _modeHandler.UpdateRestartFlag(isRestarting);
        }

        #endregion

        #region Connection

        public void OnRemoteContentChanged(FileSharing.RemoteModelData[] containers)
        {
            // Raised through RunOnMainThread.
            RunOnMainThread(() => { SharedContentUpdated?.Invoke(containers); });
        }

        public void OnRemovedRemoteContent(FileSharing.RemoteModelData remoteModelData)
        {
            // Raised through RunOnMainThread.
            RunOnMainThread(() => { RemovedRemoteContent?.Invoke(remoteModelData); });
        }

        public void OnTransformSyncRequested(FileSharing.RemoteModelData remoteModelData)
        {
            // Raised directly on the calling thread.
            TransformSyncRequested?.Invoke(remoteModelData);
        }

        public void OnReceivedSharedLocalContent(FileSharing.RemoteModelData sharedContentContainer, byte[] data)
        {
            // Raised through RunOnMainThread with the received bytes.
            RunOnMainThread(() => { ReceivedSharedContentData?.Invoke(sharedContentContainer, data); });
        }

        public void OnReceivedSharedContentProgress(FileSharing.RemoteModelData sharedContentContainer, float progress)
        {
            // Raised directly on the calling thread, unlike the data event above.
            ReceivedSharedContentProgress?.Invoke(sharedContentContainer, progress);
        }

        public void OnReceivedSharedContentFromCloud(FileSharing.RemoteModelData container,
            FileSharing.SharedContentRequest request)
        {
            // Raised through RunOnMainThread.
            RunOnMainThread(() => { ReceivedSharedContentFromCloud?.Invoke(container, request); });
        }

        public void OnFileSharingServiceStopped(FileSharing.BaseFileSharingSubService fileSharingService)
        {
            // Raised through RunOnMainThread.
            RunOnMainThread(() => { FileSharingServiceStopped?.Invoke(fileSharingService); });
        }

        public void OnReceivedHierarchyElementChanges(uint treeNetworkId, int propertyTypeIndex,
            Dictionary<uint, byte[]> changedPropertyValues)
        {
            // All three values reach handlers unchanged through RunOnMainThread.
            RunOnMainThread(() =>
                ReceivedHierarchyPropertyChanges?.Invoke(treeNetworkId, propertyTypeIndex, changedPropertyValues));
        }

        public void OnPropertyStatesRequested(uint treeNetworkId, int senderId)
        {
            // Raised through RunOnMainThread.
            RunOnMainThread(() => HierarchyPropertyStatesRequested?.Invoke(treeNetworkId, senderId));
        }

        public void OnUpdatedBroadCastSenders(List<SerializedIpAddress> localIpList)
        {
            // Raised through RunOnMainThread.
            RunOnMainThread(() => LocalIpAddressesUpdated?.Invoke(localIpList));
        }

        #endregion

        #region Unity callback

        public override void Update()
        {
            // No sub-service updates run before a mode is chosen.
            if (Mode == MultiUserMode.Uninitialized) return;
            // Null-conditional in case the mode-based registry is absent.
            SubServiceRegistry?.Update();
        }

        public override void LateUpdate()
        {
            // After shutdown or outside a session no buffers are flushed.
            if (!IsInSession || _isShutDown) return;
            // Sends what is still queued in the unreliable buffers once per frame, after Update.
            SessionHandler?.SendRemainingUnreliableBuffers();
        }

        private void MultiUserModel_PropertyChanged(object sender, string propertyName)
        {
            // Only the two visibility properties are handled; any other name is ignored.
            switch (propertyName)
            {
                case nameof(MultiUserModel.IsAvatarVisible):
                    UpdateIsAvatarVisible(MultiUserModel.IsAvatarVisible);
                    break;
                case nameof(MultiUserModel.IsAvatarNameVisible):
                    UpdateIsAvatarNameVisible(MultiUserModel.IsAvatarNameVisible);
                    break;
            }
        }


        #endregion

        #region Destruction

        /// <summary>
        /// The finalizer reuses Destroy, whose flag check stops a second run.
        /// </summary>
        ~MultiUserService()
        {
            Destroy();
        }

        /// <summary>
        /// async void, so callers do not wait for the final shutdown wait.
        /// </summary>
        public override async void Destroy()
        {
            //in case it is called multiple times
            if (_isShutDown)
                return;

            // Set before any cleanup so repeated calls and later disconnect events return early.
            _isShutDown = true;

            const string debugMessage =
                "[MultiUser Service] Shutting down application (Destroy). Cleaning up.";
            DebugLog(debugMessage);

            // In a session, the role picks the cleanup; outside one, the sub-services are simply
            // stopped.
            if (IsInSession)
            {
                DebugLog("[MultiUser Service] We are still in session. Cleaning up...");

                if (IsClient)
                {
                    DebugLog("[MultiUser Service] Leaving open session as client...");

                    // Only local sessions close all registry connections before the sub-services
                    // stop.
                    if (IsLocalSession)
                        NetworkConnectionRegistry.CloseAll();

                    _subServices?.Stop();
                }
                else if (IsHost)
                {
                    DebugLog("[MultiUser Service] Closing open session. Kicking all connected clients...");

                    // The host closes the session instead of stopping sub-services directly; if
                    // neither client nor host, nothing is stopped.
                    CloseSession();
                }
            }
            else
            {
                _subServices?.Stop();
            }

            // Waits until HasStoppedForShutdown becomes true.
            await UniTask.WaitUntil(() => HasStoppedForShutdown);
        }

        #endregion
    }
}
