/*
 * Runs the scene ("space") panel: loading CAD models, saving, loading, exporting and clearing
 * spaces, deleting models, and sharing model files with other session members. GUI buttons reach
 * it through the action table built in SetGuiActions. Those actions usually raise a confirmation
 * notification, and the notification's button callback then calls into SceneManagementMediator,
 * its SceneRemover or the file-sharing mediator. Progress comes back through mediator events that
 * refresh the panel and clear the busy flags (_isSavingSettings, _isSavingScenePending,
 * _isDeleting), which the GUI reads through IsProcessing. Initialize must run before the GUI is
 * opened, because it creates _guiElementController, wires the notification callbacks and applies
 * the multi-user auto-share and auto-receive settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CalriNia.Ares.Pro.Omniverse;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using CalriNia.ARES.Systems.FileBrowser;
using CalriNia.ARES.Systems.HandMenu;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.ARES.Systems.Import.CADImport;
using CalriNia.ARES.Systems.Import.CADImport.Progress;
using CalriNia.ARES.Systems.LicenseManagement;
using CalriNia.ARES.Systems.MultiUser.FileSharing;
using CalriNia.ARES.Systems.MultiUser.SessionHandler;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.ARES.Systems.ObjectInteraction.Annotation;
using CalriNia.ARES.Systems.Tools.HandCapture;
using CalriNia.ARES.Systems.WelcomePanel;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Utilities;
using CalriNia.Services.ApplicationSettingsProvider;
using CalriNia.Services.FileIOService;
using CalriNia.Services.MultiUser;
using CalriNia.ARES.Systems.SceneManagement;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;
using UnityEngine.Serialization;
using MultiUserRole = CalriNia.Services.MultiUser.MultiUserRole;
using CalriNia.ARES.Systems.Tools;
using CalriNia.Omniverse;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using CalriNia.VeldeLin.Core.Services;
using Sirenix.Utilities;

namespace CalriNia.ARES.Systems.SceneManagement
{
    [RequireComponent(typeof(PersistentNetworkIdentity))]
    public class SceneViewManager : BaseCalriNiaGUIMediator
    {
        /// <summary>
        /// Extension handed to the scene exporter through ExportExtension; each export button in
        /// the extension notification overwrites it before ExportSceneAsync runs, so it always
        /// holds the last chosen format.
        /// </summary>
        private string _currentExportExtension = ".jt";
        [SerializeField] private List<SceneViewGUIContainer> _GUIContainers = new List<SceneViewGUIContainer>();
        /// <summary>
        /// Source paths of non-demo remote files already refused while in demo mode. It is compared
        /// as a set so the user is alerted once per new refused file, not on every file-list
        /// change.
        /// </summary>
        private readonly HashSet<string> _knownDeniedFilesInDemo = new HashSet<string>();

        [Header("Mediators")]
        [SerializeField] private SceneManagementMediator _sceneManagementMediator;
        [SerializeField] private CalriNiaFileBrowser _fileBrowser;
        [SerializeField] private CADImportProgressHandler _CADImportProgressHandler;
        [SerializeField] private Transform GUIAnchor;
        [SerializeField] private SpaceManagerMediator _spaceManagerMediator;
        [SerializeField] private LicensingService _licensingManagement;
        [SerializeField] private MeasurementManager _measurementManager;
        [SerializeField] private HandMenubarMediator _handMenubarMediator;
        [FormerlySerializedAs("_aresWelcomePanelMediator")]
        [SerializeField] private WelcomePanelMediator _welcomePanelMediator;
        [SerializeField] private SettingsManager _settingsManager;

        [Inject]
        private readonly SessionWindowHandler _sessionHandler;

        [Inject]
        private readonly HandCapturePanelGUIMediator _handCapturePanelGUIMediator;

        [Inject]
        private readonly AnnotationManager _annotationManager;

        [SerializeField]
        [FormerlySerializedAs("_sceneFileInfoMetaDataInformation")]
        private SceneFileInfoMetaDataInformation _sceneFileMetaData;

        [SerializeField]
        [Header("Settings Setup")]
        private SettingsIOMediator _settingsIOMediator;

        /// <summary>
        /// IDs of the multi-user settings category and of its two flags; they are used both to
        /// match saved-settings events and to write the auto-share and auto-receive values back.
        /// </summary>
        [SerializeField] private string _multiUserSettingsCategoryID = "MultiUser";
        [SerializeField] private string _autoShareFilesSettingsItemID = "AutoShareFiles";
        [SerializeField] private string _autoGetSharedFilesSettingsItemID = "AutoGetSharedFiles";

        [Header("Notifications")][SerializeField]
        private ARESConfirmationNotificationContainer DeleteObjectConfirmationContainer;
        [SerializeField] private ARESConfirmationNotificationContainer NewSceneConfirmationContainer;
        [SerializeField] private ARESConfirmationNotificationContainer LoadSceneConfirmationContainer;
        [SerializeField] private ARESConfirmationNotificationContainer DeleteAllConfirmationContainer;
        [SerializeField] 
        private ARESAcknowledgementNotificationContainer NothingToDeleteAcknowledgementContainer;

        [SerializeField]
        [FormerlySerializedAs("SaveLoadOperationNotAllowedInDemoModeAcknowledgementNotificationContainer")]
        private ARESAcknowledgementNotificationContainer SaveLoadOpNotAllowedInDemoModeContainer;
        [SerializeField]  private ARESAcknowledgementNotificationContainer 
            _autoReceiveIsDisabledInEditorModeAcknowledgementNotificationContainer;
        [SerializeField]  
        private ARESConfirmationNotificationContainer 
            _saveEmptySpaceConfirmationNotificationContainer;
        [SerializeField]  
        private ARESConfirmationNotificationContainer NewSceneOnAlreadyExistingSpaceConfirmationContainer;
        [SerializeField]  
        private ARESAcknowledgementNotificationContainer _deniedRemoteDemoFilesNotification;

        [SerializeField]
        [Header("Export Scene")]
        private ARESConfirmationNotificationContainer _exportExtensionConfirmationNotificationContainer;
        [SerializeField]
        private ARESAcknowledgementNotificationContainer _exportSuccesfulConfirmationNotificationContainer;
        [SerializeField]
        private ARESAcknowledgementNotificationContainer _exportFailedConfirmationNotificationContainer;
        
        [SerializeField]
        private GameObject _omniverseLoadingCube;

        private SceneViewServices _services;
        private MultiUserModel _multiUserModel;
        private PersistentNetworkIdentity _networkIdentity;
        private string _sceneName;
        private SceneFileInfo _sceneFile;
        private ICalriNiaDirectory _cadDirectory;
        private ICalriNiaDirectory _sceneDirectory;

        /// <summary>
        /// Resolved through the scene management mediator on every access rather than cached, so it
        /// follows whatever sharing mediator the mediator currently holds.
        /// </summary>
        private FileSharingMediator _fileSharingMediator => _sceneManagementMediator.FileSharingMediator;

        private IARESSceneViewGUIController _guiElementController;
        /// <summary>
        /// Guards OpenGUI and CloseGUI against running twice, and lets UpdateFileList skip
        /// refreshes while the panel is hidden.
        /// </summary>
        private bool _isGuiOpened;

        private List<ICalriNiaDirectoryContentFilter> _cadFileFilters;
        private List<ICalriNiaDirectoryContentFilter> _sceneFileFilters;
        private ICalriNiaFile _selectedSpaceFile;
        /// <summary>
        /// Chooses how UpdateSceneFileDeletionProgress reacts to each AfterModelDeleted event:
        /// finish after one deletion, or wait until no confirmed local file remains.
        /// </summary>
        private TargetDeletionState _targetDeletionState;

        public SceneFileInfoMetaDataInformation SceneFileMetaData => _sceneFileMetaData;

        public event Action InitializationFinished;
        public event Action<SceneFileInfo> DeletingModelStarted;

        /// <summary>
        /// Zenject injection entry point. The model's PropertyChanged is hooked here so that
        /// toggling auto share or auto receive on the shared model saves the setting and starts the
        /// matching transfer.
        /// </summary>
        [Inject]
        public void Inject(MultiUserModel model, SceneViewServices services)
        {
            _multiUserModel = model;
            _services = services;

            if (_multiUserModel != null)
            {
                _multiUserModel.PropertyChanged += MultiUserModel_PropertyChanged;
            }
        }

        public MultiUserService MultiUserService => _multiUserModel.MultiUserService;

        private SceneRemover _remover => _sceneManagementMediator.Remover;

        private AresScene _activeScene => _sceneManagementMediator.SceneObjectRegistry.ActiveScene;

        public bool IsInitialized => _isInitialized;

        public CalriNiaFileBrowser FileBrowser => _fileBrowser;

        public SceneManagementMediator SceneManagementMediator => _sceneManagementMediator;

        private bool _isInitialized;
        /// <summary>
        /// True while any of the three operations is running; the GUI queries it through the
        /// IsProcessing action to lock its controls.
        /// </summary>
        private bool _isProcessing => _isSavingSettings || _isSavingScenePending || _isDeleting;

        private bool _isSavingSettings;
        private bool _isSavingScenePending;
        private bool _isDeleting;

        private bool _isDemo => _sceneManagementMediator.IsDemo;
        private bool _isDemoCanShareStreamingAssets;

        public string SceneName => _sceneName;
        public string ExportExtension => _currentExportExtension;

        public IARESSceneViewGUIController GuiElementController => _guiElementController;

        /// <summary>
        /// Stored on the shared MultiUserModel rather than in this component, so every view bound
        /// to the model sees the same flag.
        /// </summary>
        public bool IsAutoReceiveFilesEnabled
        {
            get => _multiUserModel.IsAutoReceiveFilesEnabled;
            private set => _multiUserModel.IsAutoReceiveFilesEnabled = value;
        }

        public bool IsAutoShareFilesEnabled
        {
            get => _multiUserModel.IsAutoShareFilesEnabled;
            private set => _multiUserModel.IsAutoShareFilesEnabled = value;
        }

        private SceneObjectRegistry _registry => _sceneManagementMediator.SceneObjectRegistry;

        public SceneObjectRegistry Registry => _registry;

        /// <summary>
        /// Resolved lazily, so the connector is created only when a file is first downloaded
        /// through it.
        /// </summary>
        [Inject] private readonly LazyInject<OmniverseConnector> _omniverseConnector;
        private bool _isOmniverseInitialized;

        /// <summary>
        /// Maps each GUI callback to its handler here; the view only calls these delegates, so
        /// renaming or removing a handler means updating this table.
        /// </summary>
        public override CalriNiaGUIActions SetGuiActions()
        {
            return new SceneViewGUIActions()
            {
                CloseGUI = Gui_GuiClosed,
                OpenCADFileBrowser = Gui_LoadModel,
                OpenSceneFileBrowser = Gui_LoadSpace,
                DeleteAll = Gui_DeleteAll,
                RequestDelete = Gui_DeleteModel,
                NewScene = Gui_NewSpace,
                UpdateSceneNameFromPanel = Gui_EditSpaceName,
                SaveScene = Gui_SaveSpace,
                ExportScene = Gui_ExportScene,
                Receive = Gui_FileReceived,
                Share = Gui_ShareFileButtonClicked,
                Unshare = Gui_StopSharingFileButtonClicked,
                Cancel = Gui_CancelImportButtonClicked,
                ShareAllowed = IsSharingAllowed,
                IsProcessing = Gui_IsProcessingInternal,
                SetSaveWarningAction = Gui_SaveWarningActionIsSet
            };
        }

        private void UpdateTargetDeletionState(TargetDeletionState newState)
        {
            _targetDeletionState = newState;
        }

        /// <summary>
        /// Order matters: events are hooked and filters built before InitializeGuiParameters
        /// creates _guiElementController. The controller must exist before notification callbacks
        /// and metadata are assigned, and settings are applied last before InitializationFinished
        /// is raised.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            _licensingManagement.SpaceLicenseChanged += LicensingManagement_SpaceLicenseChanged;

            UpdateTargetDeletionState(TargetDeletionState.None);

            // Seeds the CAD browser start folder only when the mediator already knows one;
            // otherwise OpenFileBrowserAsync fills it in on first use.
            if (_sceneManagementMediator.CadStartDirectory != null)
            {
                _cadDirectory = _sceneManagementMediator.CadStartDirectory;
            }

            _fileSharingMediator.ModelSharingPreparationFinished += FileSharingMediator_SpaceFileSharingPrepared;
            _fileSharingMediator.ModelSharingPreparationStarted +=
                FileSharingMediator_SpaceFileSharingPreparationStarted;

            // Demo mode keeps the browser inside its start directory.
            InstantiateFilters();
            _fileBrowser.DisableSwitchDirectories = _sceneManagementMediator.IsDemo;
            RegisterSceneManagementMediatorEvents();

            base.InitializeGuiParameters(_GUIContainers, out SceneViewGUIContainer _, out CalriNiaGUIActions _, out _guiElementController);
            AssignNotificationCallbacks();

            _guiElementController.SceneFileMetaData = _sceneFileMetaData;

            // Needed to clear _isSavingSettings once UpdateFileSharingSettings' save has been
            // written.
            _settingsIOMediator.SettingsCategorySavedForUserType += SettingsIoMediator_SettingsSaved;

            GetSettings();
            OnInitializationFinished();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Applies the settings at once if the provider is ready; otherwise defers ApplySettings
        /// until SettingsManager reports initialization.
        /// </summary>
        private void GetSettings()
        {
            if (_services.SettingsProvider.IsInitialized)
            {
                ApplySettings();
            }
            else
            {
                _settingsManager.SettingsInitialized += SettingsManager_Initialized;
            }
        }

        /// <summary>
        /// Unsubscribes itself first, so the settings are applied exactly once even if the event is
        /// raised again.
        /// </summary>
        private void SettingsManager_Initialized()
        {
            _settingsManager.SettingsInitialized -= SettingsManager_Initialized;
            ApplySettings();
        }

        /// <summary>
        /// Copies the stored auto-share and auto-receive flags, plus the avatar and avatar-name
        /// visibility from the multi-user service profile, into the shared MultiUserModel.
        /// </summary>
        private void ApplySettings()
        {
            var multiuserContainer = _services.SettingsProvider.GetParsedSettingsContainer(SettingsCategory.MultiUser
                .ToString());

            var multiUserSettings = multiuserContainer.Settings.Keys;

            // Looks the key up among the container's keys and yields the stored value, or the
            // default when the key is absent.
            var autoShareSettings = multiUserSettings.Where(i => i == _autoShareFilesSettingsItemID)
                .Select(i => multiuserContainer.Settings[i]).FirstOrDefault();

            var autoGetSettings = multiUserSettings.Where(i => i == _autoGetSharedFilesSettingsItemID)
                .Select(i => multiuserContainer.Settings[i]).FirstOrDefault();

            IsAutoShareFilesEnabled = (bool)autoShareSettings;
            IsAutoReceiveFilesEnabled = (bool)autoGetSettings;

            var multiUserServiceConfiguration = MultiUserService.ServiceConfigurationProfile;
            var isAvatarVisible = multiUserServiceConfiguration.ShowAvatar;
            var isAvatarNameVisible = multiUserServiceConfiguration.ShowAvatarName;

            _multiUserModel.IsAvatarVisible = isAvatarVisible;
            _multiUserModel.IsAvatarNameVisible = isAvatarNameVisible;
        }

        /// <summary>
        /// Only the two auto-transfer properties are handled; any other property name falls through
        /// the switch and does nothing.
        /// </summary>
        private void MultiUserModel_PropertyChanged(object sender, string propertyName)
        {
            switch (propertyName)
            {
                case nameof(MultiUserModel.IsAutoShareFilesEnabled):
                    EnableAutoSharingOfFiles(_multiUserModel.IsAutoShareFilesEnabled);
                    break;
                case nameof(MultiUserModel.IsAutoReceiveFilesEnabled):
                    EnableAutoReceivingOfFiles(_multiUserModel.IsAutoReceiveFilesEnabled);
                    break;
            }
        }

        /// <summary>
        /// Binds each notification button to its handler. Delete-object is rebound in
        /// Gui_DeleteModel as well, and both new-space notifications lead to the same reset.
        /// </summary>
        private void AssignNotificationCallbacks()
        {
            DeleteObjectConfirmationContainer.AssignCallbacksToButtons(Notification_DeleteObjectConfirmed,
                Notification_DeleteObjectCancelled);
            NewSceneConfirmationContainer.AssignCallbacksToButtons(Notification_CreateNewSpaceConfirmed, null);
            DeleteAllConfirmationContainer.AssignCallbacksToButtons(Notification_DeleteAllConfirmed, null);
            LoadSceneConfirmationContainer.AssignCallbacksToButtons(Notification_LoadSpaceConfirmed,
                Notification_LoadSpaceCancelled);
            _saveEmptySpaceConfirmationNotificationContainer.AssignCallbacksToButtons(
                Notification_SaveEmptySceneNotificationOK, null);
            NewSceneOnAlreadyExistingSpaceConfirmationContainer.AssignCallbacksToButtons(
                Notification_CreateNewSpaceConfirmed, null);
            // The four callbacks are the export format buttons (JT, STEP, STL, FBX) in that order,
            // followed by a null fifth slot.
            _exportExtensionConfirmationNotificationContainer.AssignCallbacksToButtons(
                Notification_ExportToJtNotificationOK,
                Notification_ExportToStepNotificationOK,
                Notification_ExportToStlNotificationOK,
                Notification_ExportToFbxNotificationOK, null);
        }

        /// <summary>
        /// Each mediator event is subscribed once here; nothing in this class unsubscribes them.
        /// </summary>
        private void RegisterSceneManagementMediatorEvents()
        {
            _sceneManagementMediator.DirectoryDetermined += SceneManagementMediator_CadDirectoryChanged;
            _sceneManagementMediator.LicenseStatusChanged += SceneManagementMediator_LicenseStatusChanged;
            _sceneManagementMediator.AfterModelDeleted += SceneManager_AfterModelDeleted;
            _sceneManagementMediator.SceneFilesChanged += SceneManagementMediator_SceneFilesChanged;
            _sceneManagementMediator.SceneLoadingFinished += SceneManagementMediator_SceneLoadingFinished;
            _sceneManagementMediator.SceneSavingStarted += SceneManagementMediator_SceneSavingStarted;
            _sceneManagementMediator.ExportStateUpdated += SceneManagementMediator_ExportStateUpdated;
            _sceneManagementMediator.ModelCopyUpdated += SceneManagementMediator_ModelCopyUpdated;
            _sceneManagementMediator.ModelExportUpdated += SceneManagementMediator_ModelExportUpdated;
            _sceneManagementMediator.SceneSaveFinished += SceneManagementMediator_SceneSavingFinished;
            _sceneManagementMediator.SceneChanged += SceneManagementMediator_SceneChanged;
        }

        private void InstantiateFilters()
        {
            _cadFileFilters = new List<ICalriNiaDirectoryContentFilter>
                {new CadModelExtensionFilter(), new CadModelDirectoryFilter()};
            _sceneFileFilters = new List<ICalriNiaDirectoryContentFilter>
                {new SceneFileExtensionFilter()};
        }

        /// <summary>
        /// Sets IsInitialized before raising the event, so listeners that check the flag inside the
        /// handler already see true.
        /// </summary>
        private void OnInitializationFinished()
        {
            _isInitialized = true;
            InitializationFinished?.Invoke();
        }

        private void SceneManagementMediator_ModelExportUpdated(object sender, SceneSavingState state)
        {
            _guiElementController?.SetExportModelsState(state);
        }

        private void SceneManagementMediator_ModelCopyUpdated(object sender, SceneSavingState state)
        {
            _guiElementController?.SetCopyModelsState(state);
        }

        private void SceneManagementMediator_ExportStateUpdated(object sender, SceneSavingState state)
        {
            _guiElementController?.SetSceneItemSaveState(state);
        }

        private void SceneManagementMediator_SceneSavingStarted(object sender, EventArgs e)
        {
            _guiElementController?.SetSavePendingPanelActive(true);
        }

        /// <summary>
        /// The file list is refreshed on every change, but automatic sharing and receiving are
        /// attempted only while in a session. Each change event can start at most one more share
        /// and one more receive.
        /// </summary>
        private void SceneManagementMediator_SceneFilesChanged(object sender, IReadOnlyList<SceneFileInfo> args)
        {
            UpdateFileList(args);

            if (!_services.MultiUserService.IsInSession)
            {
                return;
            }

            ShareNextAutoSharedFile();
            RequestNextAutoSharedFileFromRemotes();
        }

        /// <summary>
        /// Every single deletion raises this event, so the deletion state decides whether the busy
        /// flag is cleared now or later.
        /// </summary>
        private void SceneManager_AfterModelDeleted(object sender, SceneFileInfo args)
        {
            UpdateSceneFileDeletionProgress();
        }

        /// <summary>
        /// Clears _isDeleting and resets the state to None once the tracked deletion is complete,
        /// then refreshes the panel so its controls unlock.
        /// </summary>
        private void UpdateSceneFileDeletionProgress()
        {
            switch (_targetDeletionState)
            {
                // A single model was removed, so the first deletion event ends the operation.
                case TargetDeletionState.SingleObject:
                    _isDeleting = false;
                    _guiElementController.UpdateInteractionPanel();
                    UpdateTargetDeletionState(TargetDeletionState.None);
                    break;
                // A bulk clear is tracked. It counts as finished only when no local scene file is
                // still Confirmed; earlier events leave _isDeleting set.
                case TargetDeletionState.HasOnlyLocalObjects:
                {
                    var isContainerDestroyed =
                        _sceneManagementMediator.GetLocalSceneFiles()
                            .All(c => c.LocalModelData.CurrentState != ContainerState.Confirmed);
                    if (isContainerDestroyed)
                    {
                        _isDeleting = false;
                        _guiElementController.UpdateInteractionPanel();
                        UpdateTargetDeletionState(TargetDeletionState.None);
                    }

                    break;
                }
                // Any untracked deletion, for example one triggered elsewhere, still clears the
                // busy flag.
                case TargetDeletionState.None:
                default:
                    UpdateTargetDeletionState(TargetDeletionState.None);
                    _isDeleting = false;
                    _guiElementController.UpdateInteractionPanel();
                    break;
            }
        }

        /// <summary>
        /// A finished load also ends the bulk clear that LoadSpaceAsync may have started through
        /// UpdatePanel.
        /// </summary>
        private void SceneManagementMediator_SceneLoadingFinished()
        {
            UpdateSceneUiTitle();
            _isDeleting = false;
            _guiElementController.UpdateInteractionPanel();
        }
        
        /// <summary>
        /// Marks the scene dirty and redraws the title at once; UpdateSceneUiTitle consumes the
        /// flag again.
        /// </summary>
        private void SceneManagementMediator_SceneChanged()
        {
            _activeScene.IsDirty = true;
            UpdateSceneUiTitle();
        }

        /// <summary>
        /// Ends the save started in SaveSpace, Notification_SaveEmptySceneNotificationOK or
        /// Gui_SaveWarningActionIsSet by hiding the pending panel and unlocking the panel controls.
        /// </summary>
        private void SceneManagementMediator_SceneSavingFinished()
        {
            UpdateSceneUiTitle();

            _guiElementController?.SetSavePendingPanelActive(false);
            _isSavingScenePending = false;
            _guiElementController?.UpdateInteractionPanel();
        }

        /// <summary>
        /// The dirty flag is consumed here: the title is drawn with the current flag and the flag
        /// is then reset. A later title refresh without a new change therefore shows the scene as
        /// clean.
        /// </summary>
        private void UpdateSceneUiTitle()
        {
            var sceneName = _sceneManagementMediator.SerializationData.ActiveSceneItem.Name;
            var sceneIsDirty = _activeScene.IsDirty;
            _guiElementController.UpdatePanelName(sceneName, sceneIsDirty);
            _activeScene.IsDirty = false;
        }

        public void Gui_FileReceived(SceneFileInfo file) => _fileSharingMediator.ReceiveRemoteFile(file);

        public void Gui_ShareFileButtonClicked(SceneFileInfo file) => _fileSharingMediator.StartShare(file);

        public void Gui_StopSharingFileButtonClicked(SceneFileInfo file) => StopSharingOfLocalFile(file);

        /// <summary>
        /// Sharing buttons are enabled only while the session window handler reports an active
        /// session.
        /// </summary>
        public bool IsSharingAllowed()
        {
            return _sessionHandler.IsInSession;
        }

        private void Gui_CancelImportButtonClicked(SceneFileInfo sceneFileInfo)
        {
            CancelImport(sceneFileInfo);
        }

        /// <summary>
        /// Cancels the import by its import ID and then republishes the list of successfully
        /// imported models, so the cancelled entry leaves the views.
        /// </summary>
        public void CancelImport(SceneFileInfo sceneFileInfo)
        {
            _services.GeneralImportService.TryToCancelImport(sceneFileInfo.LocalModelData.ImportID);
            var scenes = _sceneManagementMediator.GetSuccessfullyImportedModels();
            _sceneManagementMediator.OnModelsChanged(scenes);
        }

        /// <summary>
        /// Runs the asynchronous unshare on the thread pool without awaiting it, so the GUI
        /// callback returns at once.
        /// </summary>
        private void StopSharingOfLocalFile(SceneFileInfo sceneFileInfo)
        {
            Task.Run(async () =>
                await _fileSharingMediator.StopSharingOfLocalFileAsync(sceneFileInfo));
        }

        private void Gui_SaveSpace(string sceneName) => SaveSpace(sceneName);

        /// <summary>
        /// An empty name falls back to the active scene's current name. The name is kept in
        /// _sceneName because the confirmation and warning callbacks save later under it.
        /// </summary>
        public void SaveSpace(string sceneName)
        {
            if (string.IsNullOrEmpty(sceneName))
            {
                sceneName = _sceneManagementMediator.SceneObjectRegistry.SerializationData.ActiveSceneItem.Name;
            }

            _sceneName = sceneName;

            var useAnyConfirmedFiles = _sceneManagementMediator.HasConfirmedFiles;
            var useAnyHandCaptures = _handCapturePanelGUIMediator.HasHandSnapShots;
            var useAnyAnnotations = _annotationManager.HasAnnotations;
            var useAnyMeasurements = _measurementManager.HasMeasurements;
            var useAnyDetachedMenus = _handMenubarMediator.HasDetachedMenus;

            // A space with no confirmed files, hand captures, annotations, measurements or
            // detached menus is not saved directly; the user is asked first, and
            // Notification_SaveEmptySceneNotificationOK continues.
            if (!useAnyConfirmedFiles && !useAnyHandCaptures && !useAnyAnnotations && !useAnyMeasurements &&
                !useAnyDetachedMenus)
            {
                _services.NotificationService.CreateNotification(_saveEmptySpaceConfirmationNotificationContainer);
                return;
            }

            // Demo mode never saves; it only shows the not-allowed acknowledgement.
            if (_sceneManagementMediator.IsDemo)
            {
                _services.NotificationService.CreateNotification(SaveLoadOpNotAllowedInDemoModeContainer);
            }
            else
            {
                // The pending flag locks the panel until SceneSaveFinished clears it in
                // SceneManagementMediator_SceneSavingFinished.
                _isSavingScenePending = true;
                _guiElementController.UpdateInteractionPanel();
                _sceneManagementMediator.SaveSceneAsync(sceneName);
            }
        }

        /// <summary>
        /// Continues a save the user confirmed. If any model is not in the space, the warning panel
        /// is shown instead, and Gui_SaveWarningActionIsSet then decides whether to save.
        /// </summary>
        private void Notification_SaveEmptySceneNotificationOK()
        {
            if (!_spaceManagerMediator.IsAnyModelNotInSpace)
            {
                if (_sceneManagementMediator.IsDemo)
                {
                    _services.NotificationService.CreateNotification(SaveLoadOpNotAllowedInDemoModeContainer);
                }
                else
                {
                    _isSavingScenePending = true;
                    _activeScene.IsDirty = false;
                    _guiElementController.UpdateInteractionPanel();
                    _sceneManagementMediator.SaveSceneAsync(_sceneName);
                }
            }
            else
            {
                _guiElementController.SetSceneSaveWarningPanelActive(true);
            }
        }

        /// <summary>
        /// The new-space button is disabled only for a session member who is not the host; the host
        /// and users outside a session can always create a space.
        /// </summary>
        private void UpdateNewSpaceButtonState()
        {
            var isInSession = _services.MultiUserService.IsInSession;

            if (_services.MultiUserService.Role != MultiUserRole.Host && isInSession)
            {
                _guiElementController.EnableNewSpaceButton(false);
            }
            else
            {
                _guiElementController.EnableNewSpaceButton(true);
            }
        }

        private void LicensingManagement_SpaceLicenseChanged()
        {
        }

        private void Gui_ExportScene(string sceneName) => NotifyUserToExportScene(sceneName);

        /// <summary>
        /// Only stores the name and asks for a format. The actual export starts from one of the
        /// format button callbacks, which set _currentExportExtension first.
        /// </summary>
        public void NotifyUserToExportScene(string sceneName)
        {
            if (string.IsNullOrEmpty(sceneName))
            {
                sceneName = _sceneManagementMediator.SceneObjectRegistry.SerializationData.ActiveSceneItem.Name;
            }

            _sceneName = sceneName;
            _services.NotificationService.CreateNotification(_exportExtensionConfirmationNotificationContainer);
        }
        
        /// <summary>
        /// The four format handlers differ only in the extension they set. Being async void, they
        /// catch and log exceptions so a failed export cannot escape to the notification system.
        /// </summary>
        private async void Notification_ExportToJtNotificationOK()
        {
            try
            {
                _currentExportExtension = ".jt";
                await ExportSceneAsync();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        
        private async void Notification_ExportToStepNotificationOK()
        {
            try
            {
                _currentExportExtension = ".step";
                await ExportSceneAsync();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        
        private async void Notification_ExportToStlNotificationOK()
        {
            try
            {
                _currentExportExtension = ".stl";
                await ExportSceneAsync();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        
        private async void Notification_ExportToFbxNotificationOK()
        {
            try
            {
                _currentExportExtension = ".fbx";
                await ExportSceneAsync();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        
        /// <summary>
        /// The exporter receives this manager and reads SceneName and ExportExtension from it, so
        /// both must be set before this runs. Any exception, including a missing exporter, is
        /// logged and reported through the export-failed notification.
        /// </summary>
        private async Task ExportSceneAsync()
        {
            var notificationService = _services.NotificationService;

            try
            {
                _guiElementController.SetExportPendingPanelActive(true);

                var exporter = _sceneManagementMediator.SceneExporter;
                if (exporter != null)
                {
                    // The success notification is raised only after the export task completes
                    // without throwing.
                    await exporter.ExportSceneAsModelAsync(this);
                    notificationService.CreateNotification(_exportSuccesfulConfirmationNotificationContainer);
                }
                else
                {
                    throw new Exception("Something went very wrong here");
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                _services.NotificationService.CreateNotification(_exportFailedConfirmationNotificationContainer);
            }
        }

        /// <summary>
        /// Receives the user's answer from the save warning panel. True saves under the stored
        /// _sceneName, unless in demo mode; false only hides the panel.
        /// </summary>
        private void Gui_SaveWarningActionIsSet(bool value)
        {
            if (value == true)
            {
                if (_sceneManagementMediator.IsDemo)
                {
                    _services.NotificationService.CreateNotification(SaveLoadOpNotAllowedInDemoModeContainer);
                }
                else
                {
                    _isSavingScenePending = true;
                    _guiElementController.UpdateInteractionPanel();
                    _sceneManagementMediator.SaveSceneAsync(_sceneName);
                    _guiElementController.SetSceneSaveWarningPanelActive(false);
                }
            }
            else
            {
                _guiElementController.SetSceneSaveWarningPanelActive(false);
            }
        }

        /// <summary>
        /// Renaming counts as a change, so the title shows the scene as modified at its next
        /// refresh.
        /// </summary>
        private void Gui_EditSpaceName(string sceneName)
        {
            _activeScene.IsDirty = true;
            _sceneManagementMediator.UpdateSpaceName(sceneName);
        }

        /// <summary>
        /// Opening refreshes everything that UpdateFileList skipped while the panel was hidden:
        /// title, model list, interaction state and new-space button.
        /// </summary>
        public override void OpenGUI()
        {
            if (_isGuiOpened)
            {
                return;
            }

            _isGuiOpened = true;

            _guiElementController.OpenGUI();

            UpdateSceneUiTitle();

            // Republishing the model list through the mediator keeps other views in step with the
            // list this panel shows.
            var modelCollection = _sceneManagementMediator.GetSuccessfullyImportedModels();
            _sceneManagementMediator.OnModelsChanged(modelCollection);
            _guiElementController.UpdateFileList(modelCollection);
            _guiElementController?.UpdateInteractionPanel();
            UpdateNewSpaceButtonState();
        }

        private void Gui_GuiClosed()
        {
            CloseGUI();
        }

        /// <summary>
        /// Ignored when the panel is already closed, mirroring the guard in OpenGUI.
        /// </summary>
        public override void CloseGUI()
        {
            if (!_isGuiOpened)
            {
                return;
            }

            _isGuiOpened = false;

            _guiElementController.CloseGui();
        }

        private bool Gui_IsProcessingInternal()
        {
            return _isProcessing;
        }

        /// <summary>
        /// Only user-level saves of the multi-user category end the settings save started in
        /// UpdateFileSharingSettings; saves of other categories or file types leave the busy flag
        /// set.
        /// </summary>
        private void SettingsIoMediator_SettingsSaved(ICategorySettingsContainer container,
            SettingsSavedFileType type)
        {
            if (type == SettingsSavedFileType.User &&
                container.Category == _multiUserSettingsCategoryID)
            {
                _isSavingSettings = false;
                _guiElementController.UpdateInteractionPanel();
            }
        }

        /// <summary>
        /// Persists the new flag and tries a share at once; ShareNextAutoSharedFile itself returns
        /// when auto share is off or no session is active.
        /// </summary>
        private void EnableAutoSharingOfFiles(bool isEnabled)
        {
            IsAutoShareFilesEnabled = isEnabled;
            UpdateFileSharingSettings();
            ShareNextAutoSharedFile();
        }

        /// <summary>
        /// Persists the new flag and requests the next remote file at once;
        /// RequestNextAutoSharedFileFromRemotes returns when auto receive is off.
        /// </summary>
        private void EnableAutoReceivingOfFiles(bool isEnabled)
        {
            IsAutoReceiveFilesEnabled = isEnabled;
            UpdateFileSharingSettings();
            RequestNextAutoSharedFileFromRemotes();
        }

        /// <summary>
        /// Writes both flags together into the multi-user container and saves it as user settings.
        /// _isSavingSettings stays true until SettingsIoMediator_SettingsSaved sees that save.
        /// </summary>
        private void UpdateFileSharingSettings()
        {
            _isSavingSettings = true;
            _services.SettingsProvider.TryGetContainer(_multiUserSettingsCategoryID, out var settings);
            settings.TrySetSettingsValue(_autoGetSharedFilesSettingsItemID, IsAutoReceiveFilesEnabled);
            settings.TrySetSettingsValue(_autoShareFilesSettingsItemID, IsAutoShareFilesEnabled);
            _settingsIOMediator.SaveSettings(settings, SettingsSavedFileType.User);
        }

        /// <summary>
        /// The demo flag decides which remote files GetRemoteFiles offers, so a license change may
        /// make new files receivable.
        /// </summary>
        private void SceneManagementMediator_LicenseStatusChanged(bool isDemo)
        {
            RequestNextAutoSharedFileFromRemotes();
        }

        /// <summary>
        /// Creating and joining a session both go through here, and each entry starts its own
        /// delayed share attempt.
        /// </summary>
        private void MultiUserService_SessionEntered(SessionInfo obj)
        {
            StartCoroutine(TryAutoShareOnSessionEnteredDelayed());
        }

        /// <summary>
        /// Coroutine that makes one share attempt after the wait; it does not loop.
        /// </summary>
        private IEnumerator TryAutoShareOnSessionEnteredDelayed()
        {
            //wait for ServiceCallWrapper to react for this event and setup the Avatar stuff
            yield return new WaitForSeconds(0.5f);

            ShareNextAutoSharedFile();
        }

        private void Notification_LoadSpaceCancelled()
        {
        }

        /// <summary>
        /// Deletes the model stored in _sceneFile by Gui_DeleteModel; the busy flag locks the panel
        /// until AfterModelDeleted ends the single-object deletion.
        /// </summary>
        private void Notification_DeleteObjectConfirmed()
        {
            _isDeleting = true;
            _guiElementController.UpdateInteractionPanel();
            DeleteCurrentFileAsync();
        }

        /// <summary>
        /// Deletes without a confirmation and without the _sceneFile guard used by Gui_DeleteModel,
        /// overwriting any file already pending.
        /// </summary>
        public void DeleteModel(SceneFileInfo file)
        {
            _sceneFile = file;
            _isDeleting = true;
            _guiElementController.UpdateInteractionPanel();
            DeleteCurrentFileAsync();
        }

        /// <summary>
        /// The file is copied to a local before the awaits. The remover thus works on the file
        /// captured at the start even if _sceneFile changes meanwhile.
        /// </summary>
        private async void DeleteCurrentFileAsync()
        {
            var currentFile = _sceneFile;

            OnDeletingModelStarted(currentFile);

            UpdateTargetDeletionState(TargetDeletionState.SingleObject);

            // Yields a frame so the GUI can show the busy state, then moves the removal onto the
            // thread pool.
            await UniTask.Yield();
            await UniTask.SwitchToTaskPool();

            await _remover.DestroySceneFileAsync(currentFile);

            // Clearing the field reopens Gui_DeleteModel, which refuses new requests while a file
            // is pending.
            _sceneFile = null;
        }

        private void OnDeletingModelStarted(SceneFileInfo sceneFileInfo)
        {
            DeletingModelStarted?.Invoke(sceneFileInfo);
        }

        /// <summary>
        /// Clearing the pending file lets the user pick another model to delete.
        /// </summary>
        private void Notification_DeleteObjectCancelled()
        {
            _sceneFile = null;
        }

        /// <summary>
        /// Changes that arrive while the panel is closed are dropped here; OpenGUI rebuilds the
        /// list when the panel is shown.
        /// </summary>
        private void UpdateFileList(IReadOnlyList<SceneFileInfo> sceneFileInfos)
        {
            if (!_isGuiOpened)
            {
                return;
            }

            _guiElementController.UpdateFileList(sceneFileInfos);
        }

        /// <summary>
        /// Starts sharing at most one file per call. Later calls, for example from the next
        /// SceneFilesChanged, pick up the following file, so several files are shared one after
        /// another.
        /// </summary>
        private void ShareNextAutoSharedFile()
        {
            CalnoDex.DebugLogWarning("Sharing next file...", this);

            // No sharing starts while a deletion is running.
            if (_isDeleting)
            {
                return;
            }

            if (_services == null)
            {
                CalnoDex.DebugLogWarning("_services null", this);
                return;
            }

            if (_sceneManagementMediator == null)
            {
                CalnoDex.DebugLogWarning("_sceneManagementMediator null", this);
                return;
            }

            if (_services.MultiUserService == null)
            {
                CalnoDex.DebugLogWarning("_services.MultiUserService null", this);
                return;
            }

            if (_fileSharingMediator == null)
            {
                CalnoDex.DebugLogWarning("_fileSharingMediator null", this);
                return;
            }

            if (!_services.MultiUserService.IsInSession)
            {
                CalnoDex.DebugLogWarning("multiuser not in session. we do not share", this);
                return;
            }

            if (!IsAutoShareFilesEnabled)
            {
                return;
            }

            var localFiles = _sceneManagementMediator.GetLocalSceneFiles();
            if (localFiles == null || localFiles.Count == 0)
            {
                CalnoDex.DebugLogWarning("Nothing to share.", this);
                return;
            }

            // share first not shared yet, locally confirmed file
            var localFilesArr = localFiles.ToList();
            // Takes the first local, non-remote file whose container is Confirmed. With files
            // [remote X, local A Confirmed, local B Confirmed], A is shared now and B on a later
            // call.
            var fileToContinueShareWith =
                localFilesArr.FirstOrDefault(info => !info.IsRemoteModel && info.LocalModelData.CurrentState ==
                                                     ContainerState.Confirmed);
            if (fileToContinueShareWith != null)
            {
                var sceneFullDisplayPath = fileToContinueShareWith.FullDisplayPath;
                CalnoDex.DebugLog($"{_multiUserModel.Role} Sharing file: {sceneFullDisplayPath}",
                    this);
                _fileSharingMediator.StartShare(fileToContinueShareWith);
            }
        }

        /// <summary>
        /// Requests at most one remote file per call: the first one whose state is still None,
        /// meaning not yet received. Demo filtering is applied by GetRemoteFiles.
        /// </summary>
        private void RequestNextAutoSharedFileFromRemotes()
        {
            if (_services == null)
            {
                Debug.LogWarning("SceneViewManager: RequestNextAutoSharedFileFromRemotes : _services null");
                return;
            }

            if (_services.MultiUserService == null)
            {
                Debug.LogWarning(
                    "SceneViewManager: RequestNextAutoSharedFileFromRemotes : _services.multiuserservice null");
                return;
            }

            if (!_services.MultiUserService.IsInSession)
            {
                return;
            }

            if (!IsAutoReceiveFilesEnabled)
            {
                return;
            }

            var remoteFiles = GetRemoteFiles();

            if (remoteFiles == null || remoteFiles.Count == 0)
            {
                return;
            }

            var remoteFileNotYetReceived =
                remoteFiles.FirstOrDefault(info => info.CurrentState == ContainerState.None);

            if (remoteFileNotYetReceived != null && _fileSharingMediator != null)
            {
                _fileSharingMediator.ReceiveRemoteFile(remoteFileNotYetReceived);
            }
        }

        /// <summary>
        /// Outside demo mode every remote file is returned. In demo mode only demo files are
        /// returned and the others are reported. Example: three remote files, one of them a demo
        /// file, gives a one-item list and a check of the two refused files.
        /// </summary>
        private List<SceneFileInfo> GetRemoteFiles()
        {
            if (_sceneManagementMediator == null)
            {
                return new List<SceneFileInfo>();
            }

            var remoteSceneFiles = _sceneManagementMediator.GetRemoteSceneFiles().ToList();
            if (!_isDemo)
            {
                return remoteSceneFiles;
            }

            var remoteDemoFiles = remoteSceneFiles.Where(file => file.RemoteModelData.IsDemoFile).ToList();
            if (remoteSceneFiles.Count != remoteDemoFiles.Count)
            {
                CheckNonDemoFilesReceivedDuringTrial(remoteSceneFiles, remoteDemoFiles);
            }

            return remoteDemoFiles;
        }

        /// <summary>
        /// Alerts only when a refused path is new. First call with {A, B} and an empty known set:
        /// both are stored and the user is notified. A repeat with {A, B} is a subset and stays
        /// silent. {A, C} is not a subset, so C is added and the user is notified again.
        /// </summary>
        private void CheckNonDemoFilesReceivedDuringTrial(IEnumerable<SceneFileInfo> remoteSceneFiles,
            IEnumerable<SceneFileInfo> remoteDemoFiles)
        {
            var deniedSceneFiles =
                remoteSceneFiles.Except(remoteDemoFiles).Select(x => x.RemoteModelData.SourceFullDisplayPath)
                    .ToHashSet();
            if (!deniedSceneFiles.IsSubsetOf(_knownDeniedFilesInDemo))
            {
                _knownDeniedFilesInDemo.AddRange(deniedSceneFiles);
                NotifyUserAboutUnreceivedRemoteFiles();

                Debug.LogError(
                    "Denied to receive at least one non-Demo model file since this instance is in Demo Mode..", gameObject);
            }
        }

        /// <summary>
        /// Called when the connection changes while in demo mode and out of session, so a later
        /// session can alert about the same files again.
        /// </summary>
        private void ResetKnownDeniedFilesForDemoMode()
        {
            _knownDeniedFilesInDemo.Clear();
        }

        private void NotifyUserAboutUnreceivedRemoteFiles()
        {
            _services.NotificationService.CreateNotification(_deniedRemoteDemoFilesNotification);
        }

        private void FileBrowser_SceneDirectoryChanged(ICalriNiaDirectory directory)
        {
            _sceneDirectory = directory;
        }

        /// <summary>
        /// The dirty flag is cleared before loading, so the title of the loaded space does not show
        /// it as modified.
        /// </summary>
        private async void Notification_LoadSpaceConfirmed()
        {
            _activeScene.IsDirty = false;
            await LoadSpaceAsync();
        }

        /// <summary>
        /// The browser is closed here because OpenSpaceFileBrowser keeps it open after a pick.
        /// Existing models, measurements, annotations and tool states are cleared before the
        /// selected space file is imported.
        /// </summary>
        private async UniTask LoadSpaceAsync()
        {
            _fileBrowser.CloseGUI();
            // Loaded local models mean the clear below raises deletion events, so the
            // bulk-deletion state is set up to track them.
            if (_registry.HasLocalModelsLoaded())
            {
                UpdatePanel();
            }

            await _remover.ClearModelsAsync();
            await _remover.ClearMeasurementsAsync();
            await _remover.ClearAnnotationsAsync();
            _remover.ClearAllActiveCrossSections();
            _remover.ClearComparingTool();
            _remover.ClearStackTool();
            _remover.ClearMultimediaTool();
            // CAD import events are switched off during the space import and switched back on
            // after it completes.
            _sceneManagementMediator.SceneImporter.DeregisterCadImportEvents();
            await _sceneManagementMediator.SceneImporter.ImportSceneAsync(_selectedSpaceFile);
            _sceneManagementMediator.SceneImporter.RegisterCadImportEvents();
        }

        /// <summary>
        /// Locks the panel and tracks a bulk clear. UpdateSceneFileDeletionProgress or
        /// SceneLoadingFinished clears the lock again.
        /// </summary>
        private void UpdatePanel()
        {
            _isDeleting = true;
            _guiElementController.UpdateInteractionPanel();
            UpdateTargetDeletionState(TargetDeletionState.HasOnlyLocalObjects);
        }

        public void Gui_NewSpace() => NotifyUserToCreateNewSpace();

        public void NotifyUserToCreateNewSpace()
        {
            _services.NotificationService.CreateNotification(NewSceneConfirmationContainer);
        }

        /// <summary>
        /// Moves to the main thread before touching Unity objects, then resets the mediator, clears
        /// tool states and creates an empty scene that starts clean.
        /// </summary>
        private async void Notification_CreateNewSpaceConfirmed()
        {
            await UniTask.SwitchToMainThread();

            await _sceneManagementMediator.ResetAsync();
            _remover.ClearComparingTool();
            _remover.ClearStackTool();
            _remover.ClearMultimediaTool();
            _activeScene.IsDirty = false;
            _sceneManagementMediator.SceneObjectRegistry.CreateNewScene();
        }

        public void Gui_LoadSpace(Transform anchor) => OpenSpaceFileBrowser(anchor);

        /// <summary>
        /// Loading a space is blocked in demo mode before the browser opens.
        /// </summary>
        public void OpenSpaceFileBrowser(Transform anchor)
        {
            if (_sceneManagementMediator.IsDemo)
            {
                _services.NotificationService.CreateNotification(SaveLoadOpNotAllowedInDemoModeContainer);
                return;
            }

            _fileBrowser.DisableSwitchDirectories = _sceneManagementMediator.IsDemo;

            // The browser stays open after a pick because the load confirmation follows;
            // LoadSpaceAsync closes it once the user confirms.
            var controlSettings = new BrowserControlSettings
            {
                Filters = _sceneFileFilters,
                StartDirectory = _sceneManagementMediator.SceneStartDirectory,
                FilePicked = FileBrowser_SpaceFilePicked,
                DirectoryChanged = FileBrowser_SceneDirectoryChanged,
                Anchor = anchor,
                CloseWindowAfterFileWasPicked = false,
                FileCategory = CalriNia.VeldeLin.Utilities.FileUtils.FileCategory.Space
            };

            _fileBrowser.OpenGUI(controlSettings);
        }

        /// <summary>
        /// The picked file is kept for LoadSpaceAsync, which runs only if the user confirms the
        /// load notification.
        /// </summary>
        private void FileBrowser_SpaceFilePicked(ICalriNiaFile file)
        {
            _selectedSpaceFile = file;
            _services.NotificationService.CreateNotification(LoadSceneConfirmationContainer);
        }

        /// <summary>
        /// Only one deletion request can be pending. While _sceneFile is set, further requests are
        /// ignored until the user confirms or cancels, or until the deletion finishes.
        /// </summary>
        public void Gui_DeleteModel(SceneFileInfo container)
        {
            if (_sceneFile != null)
            {
                return;
            }

            _sceneFile = container;
            DeleteObjectConfirmationContainer.AssignCallbacksToButtons(Notification_DeleteObjectConfirmed,
                Notification_DeleteObjectCancelled);
            _services.NotificationService.CreateNotification(DeleteObjectConfirmationContainer);
        }

        public async void Gui_LoadModel(Transform fileBrowserAnchor) => await OpenFileBrowserAsync(fileBrowserAnchor);

        /// <summary>
        /// The first open uses the mediator's CAD start directory. Later opens reuse the last
        /// browsed folder after checking that it still exists.
        /// </summary>
        public async UniTask OpenFileBrowserAsync(Transform fileBrowserAnchor)
        {
            _fileBrowser.DisableSwitchDirectories = _sceneManagementMediator.IsDemo;
            if (_cadDirectory == null)
            {
                _cadDirectory = _sceneManagementMediator.CadStartDirectory;
                await OpenBrowserAsync(fileBrowserAnchor);
            }
            else
            {
                await ValidateCurrentCadDirectoryPathAsync(fileBrowserAnchor);
            }
        }

        /// <summary>
        /// If the remembered folder was removed, it is replaced by an existing ancestor before the
        /// browser opens.
        /// </summary>
        private async UniTask ValidateCurrentCadDirectoryPathAsync(Transform fileBrowserAnchor)
        {
            if (!await _cadDirectory.ExistsAsync())
            {
                await CheckCadDirectoryHierarchyRecursiveAsync();
            }

            await OpenBrowserAsync(fileBrowserAnchor);
        }

        /// <summary>
        /// Moves _cadDirectory up to its nearest existing ancestor, or to the CAD start directory
        /// when none exists.
        /// </summary>
        private async UniTask CheckCadDirectoryHierarchyRecursiveAsync()
        {
            // Example: /a/b/c is missing. If /a/b exists, the loop is skipped. Otherwise the first
            // pass recomputes /a/b and moves to it, and the next pass checks /a. Running out of
            // parents falls back to the start directory.
            var parentDir = _cadDirectory.GetParentDirectory();
            var exists = parentDir != null && await parentDir.ExistsAsync();
            while (!exists)
            {
                parentDir = _cadDirectory.GetParentDirectory();
                exists = parentDir != null && await parentDir.ExistsAsync();
                _cadDirectory = parentDir;
                if (_cadDirectory == null)
                {
                    _cadDirectory = _sceneManagementMediator.CadStartDirectory;
                    return;
                }
            }

            // Reached only when the last parent checked exists.
            _cadDirectory = parentDir;
        }

        /// <summary>
        /// Switches to Unity's main thread first, because the awaited directory checks can resume
        /// elsewhere and the browser GUI must be opened on the main thread.
        /// </summary>
        private async UniTask OpenBrowserAsync(Transform fileBrowserAnchor)
        {
            await UniTask.SwitchToMainThread();
            var cadDataDirectoryPath = _cadDirectory;
            var controlSettings = new BrowserControlSettings
            {
                Filters = _cadFileFilters,
                StartDirectory = cadDataDirectoryPath,
                FilePicked = FileBrowser_PickedModelFile,
                DirectoryChanged = FileBrowser_DirectoryChanged,
                Anchor = fileBrowserAnchor,
                FileCategory = CalriNia.VeldeLin.Utilities.FileUtils.FileCategory.Model
            };
            _fileBrowser.OpenGUI(controlSettings);
        }

        /// <summary>
        /// Imports the picked model. Exceptions are logged, and the scene is marked dirty after the
        /// try/catch whether or not the import succeeded.
        /// </summary>
        private async void FileBrowser_PickedModelFile(ICalriNiaFile selectedFile)
        {
            try
            {
                // The download path is taken when the extension's prefix is not "USD".
                // TryDownloadOmniverseFileAsync returns null for files that are not OmniFile, so
                // those keep the original selection.
                var isOmniverseFile =
                    !CADFileImporter.GetPrefixByFileExtension(selectedFile.Extension).Equals("USD");
                if (isOmniverseFile)
                {
                    var localFile = await TryDownloadOmniverseFileAsync(selectedFile);
                    if (localFile != null)
                    {
                        selectedFile = localFile;
                    }
                }

                var importArgs = new ModelImportArgs(selectedFile);
                await _sceneManagementMediator.LoadLocalModelAsync(importArgs);
               
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            _activeScene.IsDirty = true;
        }

        
        /// <summary>
        /// Copies an OmniFile into Unity's temporary cache folder, overwriting any earlier copy
        /// with the same name, and returns a local file for it. A loading cube is shown during the
        /// copy. Null is returned for other file types or when the copy fails.
        /// </summary>
        private async Task<ICalriNiaFile> TryDownloadOmniverseFileAsync(ICalriNiaFile file)
        {
            if (file is OmniFile omniverseFile)
            {
                var tempLoadingCube = Instantiate(_omniverseLoadingCube);
                var localPath = Path.Combine(Application.temporaryCachePath, omniverseFile.FileName);
                var copyResult =
                    await _omniverseConnector.Value.Client.CopyAsync(omniverseFile.FullSystemPath,  
                        localPath, 
                        copyBehavior: CopyBehavior.Overwrite);
                if (copyResult.IsOk())
                {
                    DestroyImmediate(tempLoadingCube);
                    return new CalriNiaFile(localPath, false);
                }
                DestroyImmediate(tempLoadingCube);
                Debug.LogError($"Download failed with error {copyResult}");
            }
            return null;
        }
        
        private void OnOmniverseConnectionStatusChanged(string url, ConnectionStatus status)
        {
            Debug.Log($"Omniverse connection status for {url}: {status}");

        }
        
        /// <summary>
        /// Remembers the last browsed CAD folder so the next OpenFileBrowserAsync starts there.
        /// </summary>
        private void FileBrowser_DirectoryChanged(ICalriNiaDirectory directory)
        {
            _cadDirectory = directory;
        }

        /// <summary>
        /// A new start directory from the mediator replaces the remembered browsing folder.
        /// </summary>
        private void SceneManagementMediator_CadDirectoryChanged()
        {
            _cadDirectory = _sceneManagementMediator.CadStartDirectory;
        }

        /// <summary>
        /// Both sharing-preparation events republish and redraw the imported model list so each
        /// file's sharing state shows up in the list.
        /// </summary>
        private void FileSharingMediator_SpaceFileSharingPreparationStarted(SceneFileInfo sceneFileInfo)
        {
            var scenes = _sceneManagementMediator.GetSuccessfullyImportedModels();
            _sceneManagementMediator.OnModelsChanged(scenes);
            UpdateFileList(scenes);
        }

        private void FileSharingMediator_SpaceFileSharingPrepared(SceneFileInfo sceneFileInfo)
        {
            var scenes = _sceneManagementMediator.GetSuccessfullyImportedModels();
            _sceneManagementMediator.OnModelsChanged(scenes);
            UpdateFileList(scenes);
        }

        /// <summary>
        /// Asks for confirmation only when local models exist. In a session with only remote
        /// models, the user is told there is nothing of theirs to delete; otherwise nothing
        /// happens.
        /// </summary>
        private void Gui_DeleteAll()
        {
            var scenes = _sceneManagementMediator.GetSuccessfullyImportedModels();
            _sceneManagementMediator.OnModelsChanged(scenes);

            if (_registry.HasLocalModelsLoaded())
            {
                _services.CreateNotification(DeleteAllConfirmationContainer);
            }
            else if (_services.MultiUserService.Role != MultiUserRole.NotInSession && scenes.Count > 0)
            {
                _services.CreateNotification(NothingToDeleteAcknowledgementContainer);
            }
        }

        /// <summary>
        /// The scene is treated as clean after the delete-all. The HasOnlyLocalObjects state lets
        /// the AfterModelDeleted events clear _isDeleting once no confirmed local file remains.
        /// </summary>
        private async void Notification_DeleteAllConfirmed()
        {
            _isDeleting = true;
            _sceneManagementMediator.SceneObjectRegistry.ActiveScene.IsDirty = false;
            UpdateTargetDeletionState(TargetDeletionState.HasOnlyLocalObjects);
            await UniTask.Yield();
            // The network-wide removal runs on the thread pool; the code returns to the main
            // thread before reading the model list and updating the GUI.
            await UniTask.SwitchToTaskPool();
            await _remover.DestroyLocalModelsNetworkWideAsync();
            await UniTask.Yield();
            await UniTask.SwitchToMainThread();
            var scenes = _sceneManagementMediator.GetSuccessfullyImportedModels();
            _sceneManagementMediator.OnModelsChanged(scenes);
            _guiElementController.UpdateInteractionPanel();
        }

        /// <summary>
        /// Looks up the required PersistentNetworkIdentity component on each call and caches the
        /// result in _networkIdentity.
        /// </summary>
        public PersistentNetworkIdentity GetNetworkId()
        {
            _networkIdentity = GetComponent<PersistentNetworkIdentity>();
            return _networkIdentity;
        }

        /// <summary>
        /// Initialize does not call this. Session-entry auto sharing and connection-driven button
        /// updates depend on it being called once the multi-user service exists.
        /// </summary>
        public void RegisterMultiUserEvents()
        {
            var multiUserService = _services.MultiUserService;
            multiUserService.SessionCreated += MultiUserService_SessionEntered;
            multiUserService.SessionJoined += MultiUserService_SessionEntered;
            multiUserService.ConnectionStateChanged += MultiUserService_ConnectionStateChanged;
        }

        private void MultiUserService_ConnectionStateChanged(ConnectionState connectionState)
        {
            // Role and session status can change with the connection, so the host-only rule for
            // the new-space button is applied again.
            UpdateNewSpaceButtonState();
            
            //reset known denied files from previous session
            // & enable this instance to trigger another user alert in later sessions
            // if it shall then be still in Demo-Mode...
            if(_isDemo && !_services.MultiUserService.IsInSession) ResetKnownDeniedFilesForDemoMode();
        }
    }
}
