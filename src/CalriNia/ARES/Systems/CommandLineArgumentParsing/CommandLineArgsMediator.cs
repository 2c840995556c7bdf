/*
 * Unity mediator that gathers file paths from three sources: the process command line, the runtime
 * broker through ClientHost, and drag-and-drop. It feeds them into a CommandArgsImportHandler.
 * Once all services are registered, it creates the handler, stamps the start time, queues its own
 * arguments, and waits for the multi-user local session before starting the broker client. Update
 * drains the queue one file at a time, but only after both the scene manager and the settings
 * report initialized. Drag-and-drop is hooked or unhooked as the remote device type changes.
 * OnDestroy asks the broker to shut down and stops the client.
 */
using System;
using System.Collections.Generic;
using CalriNia.ARES.Systems.CommandLineArgumentParsing;
using CalriNia.ARES.Systems.MixedReality.MixedRealityToolkit.DragAndDrop.Services;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.NotificationService;
using CalriNia.Isar.Native;
using CalriNia.Services.MultiUser;
using CalriNia.Services.NotificationService;
using SpectatorView;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.CommandLineArgumentParsing
{
    public class CommandLineArgsMediator : BaseCalnoDexMediator
    {
        /// <summary>
        /// The broker sends all arguments as one string joined by this character. Example:
        /// "a.obj&lt;b.fbx" becomes two entries.
        /// </summary>
        private const char COMMAND_ARG_SEPARATOR = '<';

        [Inject] private SceneManagementMediator _sceneMediator;
        [Inject] private Systems.MultiUser.SessionHandler.SessionWindowHandler _sessionWindowHandler;
        [SerializeField] private SettingsManager _settingsManager;

        public SceneManagementMediator SceneMediator => _sceneMediator;

        public Systems.MultiUser.SessionHandler.SessionWindowHandler SessionWindowHandler =>
            _sessionWindowHandler;

        private readonly InitializationController _initializationController = new InitializationController();

        private MultiUserService _multiUserService;
        private CalriNiaNotificationService _notificationService;
        private CommandArgsImportHandler _importHandler;
        private ClientHost _clientHost;
        /// <summary>
        /// This single object is shared with ClientHost through the ClientHostSettings property.
        /// StartCommandLineClient fills in the launcher path later.
        /// </summary>
        private readonly ClientHostSettings _clientHostSettings = new ClientHostSettings()
        {
            ServerIp = "127.0.0.1",
            ServerPort = ClientAppSettings.DEFAULT_COMMAND_LINE_SERVER_PORT,
            AutoStartLauncher = true,
            AresLauncherPath = ""
        };

        private bool _isShuttingDown;
        private bool _isClientHostEventsRegistered;
        private ICalriNiaPlatformProvider _platformProvider;

        public event Action<ServerResponseMessage> ReceivedRegistrationResponse;
        [SerializeField] private Notifications.ARESAcknowledgementNotificationContainer _deniedAutoImportInDemoNotification;

        public MultiUserService MultiUserService => _multiUserService;

        public ClientHostSettings ClientHostSettings => _clientHostSettings;

        /// <summary>
        /// One-shot: it unsubscribes first, so a later session initialization does not start the
        /// client a second time. It waits 500 ms before starting.
        /// </summary>
        private async void MultiUser_LocalServicesInitialized()
        {
            _multiUserService.LocalSessionInitialized -= MultiUser_LocalServicesInitialized;
            await System.Threading.Tasks.Task.Delay(500);
            _multiUserService.DebugLog("[Client Host] Starting command line client...");
            StartCommandLineClient();
        }
        /// <summary>
        /// The handler must exist, with AppStartTime set, before AddCommandLineArgs runs, because
        /// every argument is routed through it.
        /// </summary>
        protected override void OnAllServicesRegistered(CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            base.OnAllServicesRegistered(eventArgs);
            
            _notificationService = 
                CalnoDex.GetService<ICalriNiaNotificationService>() as CalriNiaNotificationService;
            _multiUserService = CalnoDex.GetService<MultiUserService>();
            
            _importHandler = new CommandArgsImportHandler(this);
            _importHandler.AppStartTime = DateTime.Now;

            _multiUserService.LocalSessionInitialized += MultiUser_LocalServicesInitialized;

            var allArgs = Environment.GetCommandLineArgs();
            AddCommandLineArgs(allArgs);
            RegisterModuleEvents();
        }

        /// <summary>
        /// Records the current remote device type and follows later changes, so drag-and-drop
        /// matches the active platform from the start.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            _platformProvider = CalnoDex.GetService<ICalriNiaPlatformProvider>();
            _currentRemoteDeviceType = _platformProvider.MixedRealityPlatform.RemoteDeviceType;
            _platformProvider.XrPlatformChanged += PlatformProvider_XrPlatformChanged;
            
            RegisterDragDropHandlerByDeviceType(_currentRemoteDeviceType);
        }

        /// <summary>
        /// The hook is re-registered only when the device type actually changes. The new type is
        /// stored in both cases.
        /// </summary>
        private void PlatformProvider_XrPlatformChanged(object sender, CalriNia.VeldeLin.Core.Platform.ICalriNiaXRPlatform xrPlatform)
        {
            var newRemoteDeviceType = xrPlatform.RemoteDeviceType;
            if (_currentRemoteDeviceType != newRemoteDeviceType)
            {
                RegisterDragDropHandlerByDeviceType(newRemoteDeviceType);
            }
            _currentRemoteDeviceType = newRemoteDeviceType;
        }

        private IsarDeviceType _currentRemoteDeviceType = IsarDeviceType.Local;
        private bool _isDragAndDropRegistered;

        /// <summary>
        /// A Remote device removes the hook. Every other type installs it.
        /// </summary>
        private void RegisterDragDropHandlerByDeviceType(IsarDeviceType sendDevice)
        {
            if (sendDevice == IsarDeviceType.Remote)
                UnregisterDragAndDropHandler();
            else
                RegisterDragAndDropHandler();
        }

        /// <summary>
        /// The flag ensures the hook is installed and subscribed only once.
        /// </summary>
        private void RegisterDragAndDropHandler()
        {
            if(_isDragAndDropRegistered)
                return;
            
            UnityDragAndDropHook.InstallHook();
            UnityDragAndDropHook.DroppedFiles += UnityDragAndDropHook_OnDroppedFiles;
            _isDragAndDropRegistered = true;
        }

        /// <summary>
        /// The launcher path is written into the shared settings before ClientHost is created, so
        /// Start can launch the file. Later calls reuse the existing host, and its Start ignores
        /// repeat calls.
        /// </summary>
        private void StartCommandLineClient()
        {
            var search = new LauncherSearch("StartBroker.bat");
            if (search.FoundLauncherExeStandalone(out var launcherExeFile))
            {
                _clientHostSettings.AresLauncherPath = launcherExeFile;
            }

            if (_clientHost == null)
            {
                _clientHost = new ClientHost(this);
            }

            RegisterClientHostEvents();
            _clientHost?.Start();
        }

        /// <summary>
        /// The flag prevents subscribing twice when the client is started again.
        /// </summary>
        private void RegisterClientHostEvents()
        {
            if (!_isClientHostEventsRegistered)
            {
                _isClientHostEventsRegistered = true;
                _clientHost.ReceivedCommandLineArguments += ClientHost_ReceivedCommandLineArgs;
                _clientHost.UpdatedStatusMessages += ClientHost_UpdatedStatusMessages;
                _clientHost.ReceivedServerAck += ClientHost_ReceivedServerAck;
            }
            
        }

        private void ClientHost_ReceivedServerAck(ServerResponseMessage ackMsg)
        {
            OnReceivedRegistrationResponse(ackMsg);
        }

        private void OnReceivedRegistrationResponse(ServerResponseMessage ackMsg)
        {
            ReceivedRegistrationResponse?.Invoke(ackMsg);
        }

        private void ClientHost_ReceivedCommandLineArgs(string argsContent)
        {
            AddCommandLineArgs(argsContent.Split(COMMAND_ARG_SEPARATOR));
        }

        /// <summary>
        /// An empty array is a no-op. Each entry is validated by the import handler, which drops
        /// anything that is not an existing, non-.exe file.
        /// </summary>
        private void AddCommandLineArgs(string[] args)
        {
            if (args.Length == 0)
                return;
            for (var i = 0; i < args.Length; i++)
            {
                _importHandler.AddFileToImportList(args[i]);
            }
        }

        private void ClientHost_UpdatedStatusMessages(string input)
        {
            CalnoDex.DebugLog(input, this);
        }

        private void UnregisterDragAndDropHandler()
        {
            if(!_isDragAndDropRegistered)
                return;
            
            UnityDragAndDropHook.UninstallHook();
            UnityDragAndDropHook.DroppedFiles -= UnityDragAndDropHook_OnDroppedFiles;
            _isDragAndDropRegistered = false;
        }

        /// <summary>
        /// For both the scene manager and the settings, it either marks initialization now or waits
        /// for the event. InitializationController gates imports in Update until both are done.
        /// </summary>
        private void RegisterModuleEvents()
        {
            if (!_sceneMediator.IsInitializationFinished)
                _sceneMediator.InitializationFinished += SceneMediator_InitializationFinished;
            else
                _initializationController.SetSceneManagerIsInitialized();

            if (_settingsManager.IsSettingsInitialized)
                _initializationController.SetSettingsIsInitialized();
            else
                _settingsManager.SettingsInitialized += SettingsManager_SettingsInitialized;
        }

        private void SettingsManager_SettingsInitialized()
        {
            _settingsManager.SettingsInitialized -= SettingsManager_SettingsInitialized;
            _initializationController.SetSettingsIsInitialized();
        }

        private void SceneMediator_InitializationFinished()
        {
            _initializationController.SetSceneManagerIsInitialized();
            _sceneMediator.InitializationFinished -= SceneMediator_InitializationFinished;
        }

        /// <summary>
        /// The drop position is not used. Every dropped path goes through the same validation as
        /// command-line arguments.
        /// </summary>
        private void UnityDragAndDropHook_OnDroppedFiles(List<string> allFiles, POINT aPos)
        {
            foreach (var file in allFiles)
            {
                _importHandler.AddFileToImportList(file);
            }
        }

        /// <summary>
        /// At most one queued file is started per frame. Unity does not wait for this async method,
        /// so a later frame can begin the next file while an earlier import is still running.
        /// </summary>
        private async void Update()
        {
            if (!_initializationController.IsReadyForImport())
                return;

            if (!_importHandler.HasFileInList)
                return;

            await _importHandler.ProcessNextFileAsync();
        }

        /// <summary>
        /// Focus requests are sent only while the client is alive and registered, and never during
        /// teardown.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            if (_isShuttingDown || _clientHost == null)
                return;

            if (_clientHost.IsClientRegistered)
                _clientHost.SendFocusRequest();
        }

        /// <summary>
        /// The flag is set first, so focus changes during teardown send nothing.
        /// </summary>
        private void OnDestroy()
        {
            _isShuttingDown = true;
            StopCommandLineClient();
        }

        /// <summary>
        /// The shutdown request goes out while the connection is still open, before Stop. Clearing
        /// the reference afterwards makes the focus handler skip.
        /// </summary>
        private void StopCommandLineClient()
        {
            _clientHost?.SendServerShutdownRequest();
            UnregisterClientHostEvents();
            _clientHost?.Stop();
            _clientHost = null;
        }

        /// <summary>
        /// The flag is reset, so a later RegisterClientHostEvents subscribes again.
        /// </summary>
        private void UnregisterClientHostEvents()
        {
            if (_isClientHostEventsRegistered)
            {
                _isClientHostEventsRegistered = false;
                _clientHost.ReceivedCommandLineArguments -= ClientHost_ReceivedCommandLineArgs;
                _clientHost.UpdatedStatusMessages -= ClientHost_UpdatedStatusMessages;
                
            }
        }

        private void OnDisable()
        {
            UnregisterDragAndDropHandler();
        }

        /// <summary>
        /// Called by the import handler when the demo-mode import window has passed.
        /// </summary>
        public void ShowAutoImportDeniedNotification()
        {
            _notificationService.CreateNotification(_deniedAutoImportInDemoNotification);
        }
    }
}
