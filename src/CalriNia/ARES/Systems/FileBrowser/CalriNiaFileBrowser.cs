/*
 * Opens and drives a Unity file browser panel: it keeps the current directory and filters for one
 * browsing session and handles the navigation and pick callbacks the GUI raises. Initialize awaits
 * InitializeAsync, which finds the starting directory (ROOT when the stored one is missing on
 * disk) and builds the GUI controller, and only after that subscribes to license changes. Callers
 * usually open it through OpenGUI(BrowserControlSettings), which ends any open session, copies the
 * caller's callbacks, filters and start directory, and then opens the panel. Directory changes go
 * through the CurrentDirectory setter, which notifies the caller, and most are followed by
 * UpdateController, which sends the directory and the combined filters to the controller.
 * Omniverse mode swaps in an OmniDirectory and remembers the local directory so it can go back
 * later, and CloseGUI clears all per-session callbacks and filters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Cysharp.Threading.Tasks;
using CalriNia.ARES.Systems.Hierarchy;
using UnityEngine.Serialization;
using CalriNia.ARES.Systems.LicenseManagement;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.Ares.Pro;
using CalriNia.Ares.Pro.Omniverse;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Utilities.FileUtils;
using CalriNia.Omniverse;
using CalriNia.Services.FileIOService;
using Microsoft.MixedReality.Toolkit;
using UnityEngine;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine.InputSystem;
using UtilityBox;
using UtilityBox.MixedReality;
using Zenject;
using CalriNia.VeldeLin.Core.GUI;

namespace CalriNia.ARES.Systems.FileBrowser
{
    public class CalriNiaFileBrowser : BaseCalriNiaGUIMediator
    {
        
        /// <summary>
        /// Candidate containers handed to InitializeGuiParameters, which yields the controller kept
        /// in _fileBrowserGuiController.
        /// </summary>
        [SerializeField] private List<FileBrowserGUIContainer> _GUIContainers = new List<FileBrowserGUIContainer>();

        [SerializeField] private SceneManagementMediator _sceneManagementMediator;

        /// <summary>
        /// When true, PickDirectory and SwitchParentDirectory return at once, and UpdateController
        /// passes the flag on to the GUI.
        /// </summary>
        [SerializeField] private bool _disableSwitchDirectories;

        [SerializeField] private ARESAcknowledgementNotificationContainer DemoModeAcknowledgementNotificationContainer;
        
        private FileCategory _fileCategory;
        [Inject] private readonly LazyInject<OmniverseConnector> _omniverseConnector;
        /// <summary>
        /// Local directory shown before entering Omniverse, used by ExitOmniverse; if it is null,
        /// PickDirectory ignores it and the browser stays in Omniverse.
        /// </summary>
        private ICalriNiaDirectory _preOmniverseDirectory;
        private GameObject _loginUi;
        [Inject] private LicensingService _licensingService;
        /// <summary>
        /// Only written by OnOmniverseConnectionStatusChanged; EnterOmniverseAsync reads it to
        /// choose between browsing Omniverse and showing the login panel.
        /// </summary>
        private ConnectionStatus _omniConnectionStatus = ConnectionStatus.Disconnected;
        /// <summary>
        /// Makes EnterOmniverseAsync add its ConnectionStatusChanged handler only once.
        /// </summary>
        private bool _omniFirstTimeSetup = true;

        public event Action GUIClosedWithCloseButton;
        public event Action<ICalriNiaFile> FilePicked;

        /// <summary>
        /// Per-session filters, replaced by OpenGUI(settings) and emptied by CloseGUI.
        /// </summary>
        private readonly List<ICalriNiaDirectoryContentFilter> _filters = new List<ICalriNiaDirectoryContentFilter>();
        /// <summary>
        /// Not touched by CloseGUI; UpdateController appends these after _filters.
        /// </summary>
        private readonly List<ICalriNiaDirectoryContentFilter> _userFilters = new List<ICalriNiaDirectoryContentFilter>();
        /// <summary>
        /// Caller callback from OpenGUI(settings), called by the CurrentDirectory setter and set to
        /// null by CloseGUI.
        /// </summary>
        private Action<ICalriNiaDirectory> _onCurrentDirectoryChanged;
        private IFileBrowserGUIController _fileBrowserGuiController;
        /// <summary>
        /// True only while a pick method calls CloseGUI, so that close does not raise
        /// GUIClosedWithCloseButton.
        /// </summary>
        private bool _isFilePicked;

        private ICalriNiaDirectory _currentDirectory;
        private ICalriNiaNotificationService _notificationService;
        /// <summary>
        /// UpdateController does nothing while this is false, so directory changes made while
        /// closed reach the GUI on the next OpenGUI.
        /// </summary>
        private bool _fileBrowserIsActive;
        private bool _closeAfterFilePick;
        private DemoAllowedFilesFilter _demoAllowedFilesFilter;

        public IFileBrowserGUIController GUIElementGUIController => _fileBrowserGuiController;

        public FileBrowserGuiElement FileBrowserGuiElement => _fileBrowserGuiController.FileBrowserGuiElement;
        
        /// <inheritdoc/>
        public bool DisableSwitchDirectories
        {
            get => _disableSwitchDirectories;
            set => _disableSwitchDirectories = value;
        }

        
        /// <summary>
        /// The setter notifies the caller on every assignment, including a null value or the same
        /// directory.
        /// </summary>
        private ICalriNiaDirectory CurrentDirectory
        {
            get => _currentDirectory;
            set
            {
                _currentDirectory = value;
                _onCurrentDirectoryChanged?.Invoke(_currentDirectory);
            }
        }


        /// <inheritdoc />
        public override CalriNiaGUIActions SetGuiActions()
        {
            // SwitchDirectory maps to SwitchParentDirectory, whose int argument is the number of
            // levels to climb.
            return new FileBrowserGUIActions()
            {
                CloseGUI = CloseGUI,
                SwitchDirectory = SwitchParentDirectory,
                PickDirectory = PickDirectory,
                PickFiles = PickFiles,
                PickFile = PickFileAsync,
                EnterOmniverse = EnterOmniverseAsync,
                ExitOmniverse = ExitOmniverse
            };
        }
        
        /// <summary>
        /// Exits the omniverse display and returns to the
        /// default file system data explorer
        /// </summary>
        private void ExitOmniverse() {
            // Outside Omniverse this does nothing.
            if (CurrentDirectory is OmniDirectory) {
                PickDirectory(_preOmniverseDirectory);
                UpdateOmniverseButtonState();
            }
        }

        /// <summary>
        /// async void with nothing awaiting it, so every exception is caught and logged here.
        /// </summary>
        private async void OnOmniverseConnectionStatusChanged(string serverUrl, ConnectionStatus status)
        {
            try
            {
                // Stored first so EnterOmniverseAsync sees the latest status even if a later step
                // throws.
                _omniConnectionStatus = status;

                OmniverseConnector connector = _omniverseConnector.Value;
                OmniClient client = connector.Client;
                
                if (status == ConnectionStatus.Connected)
                {
                    connector.ServerUrl = serverUrl;
                    if (FileBrowserGuiElement)
                    {
                        //Disable login panel
                        FileBrowserGuiElement.OmniverseLoginPanel.SetActive(false);
                    }

                    // Skipped when already in Omniverse, so _preOmniverseDirectory keeps the local
                    // directory instead of being overwritten with an Omniverse one.
                    if (!(CurrentDirectory is OmniDirectory))
                    {
                        _preOmniverseDirectory = CurrentDirectory;
                        PickDirectory(new OmniDirectory(client, "", connector.ServerUrl));
                        UpdateOmniverseButtonState();
                    }

                    // Credentials are saved after navigating and only when both user name and
                    // password are set; a failed save is logged and does not undo the navigation.
                    if (!string.IsNullOrEmpty(client.Credentials.UserName) && !string.IsNullOrEmpty(client.Credentials.Password))
                    {
                        //Save user credentials
                        await connector.SaveCredentialsAsync(serverUrl, client.Credentials.UserName, client.Credentials.Password);
                    }
                    
                }
                else if (status != ConnectionStatus.Connecting)
                {
                    // Connecting produces no log line.
                    Debug.Log($"Omniverse: connection status changed to {status}");
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        
        private async void EnterOmniverseAsync()
        {
            try
            {
                // Connected: switch to Omniverse browsing; any other status shows the login panel.
                if (_omniConnectionStatus == ConnectionStatus.Connected)
                {
                    if (!(CurrentDirectory is OmniDirectory))
                    {
                        _preOmniverseDirectory = CurrentDirectory;
                        PickDirectory(new OmniDirectory(_omniverseConnector.Value.Client, "",_omniverseConnector.Value.ServerUrl));
                        UpdateOmniverseButtonState();
                    }
                }
                else
                {
                    //Activate login screen
                    if (FileBrowserGuiElement) {
                        FileBrowserGuiElement.OmniverseLoginPanel.SetActive(true);
                    }
                }
                // The handler is not subscribed until the end of the first call, so on that call
                // _omniConnectionStatus is still the initial Disconnected and the login panel is
                // always shown.
                if (_omniFirstTimeSetup)
                {
                    _omniverseConnector.Value.ConnectionStatusChanged += OnOmniverseConnectionStatusChanged;
                    _omniFirstTimeSetup = false;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

    

        /// <inheritdoc />
        public override async void Initialize()
        {
            try
            {
                // Subscribing after InitializeAsync means license changes cannot call
                // UpdateOmniverseButtonState before the controller exists; if initialization
                // throws, the subscription is skipped and the exception logged.
                await InitializeAsync();
                _licensingService.SpaceLicenseChanged += LicensingService_SpaceLicenseChanged;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        
        private void LicensingService_SpaceLicenseChanged() {
            UpdateOmniverseButtonState();
        }

        /// <inheritdoc />
        public async UniTask InitializeAsync()
        {
            await InitializeServicesAsync();
            // The container and actions outputs are discarded; only the controller is kept.
            InitializeGuiParameters<FileBrowserGUIContainer, FileBrowserGUIActions, IFileBrowserGUIController>(
                _GUIContainers, out var container, out var actions, out _fileBrowserGuiController);

            _demoAllowedFilesFilter = new DemoAllowedFilesFilter();
            // Default anchor; OpenGUI(settings) replaces it only when the settings give one.
            GuiAnchor = transform;
            _isFilePicked = false;
        }

        /// <inheritdoc />
        public void OpenGUI(bool hasForgeOption = false)
        {
            AssertValidParameters();
            base.OpenGUI();

            GUIElementGUIController.SetGuiAnchor(GuiAnchor);
            GUIElementGUIController.OpenGUI();
            _fileBrowserIsActive = true;
            // Must come after _fileBrowserIsActive is set, because UpdateController returns early
            // while it is false.
            UpdateController();
            UpdateOmniverseButtonState();
        }

        /// <summary>
        /// Updates the omniverse button state based on the clients license
        /// and current display
        /// </summary>
        private void UpdateOmniverseButtonState()
        {
            // Check if we can enter omniverse (i.e. licensing state)
            if (_licensingService.IsDemoMode)
            {
                // Demo mode turns the toggle off and leaves its toggled state as it was.
                GUIElementGUIController.SetOmniverseToggleEnabled(false);
                return;
            }
            
            GUIElementGUIController.SetOmniverseToggleEnabled(true);
            
            // Set whether omniverse is currently active or not
            if (CurrentDirectory is OmniDirectory)
            {
                GUIElementGUIController.SetOmniverseToggled(true);
            }
            else
            {
                GUIElementGUIController.SetLocalDriveToggled(true);
            }
        }

        private void AssertValidParameters()
        {
        }

        /// <inheritdoc/>
        public override void CloseGUI()
        {
            base.CloseGUI();

            // Pick methods set _isFilePicked before closing, so this event fires only for closes
            // that do not come from a pick.
            if (!_isFilePicked)
            {
                GUIClosedWithCloseButton?.Invoke();
            }
            
            // Drops every FilePicked subscriber, so each session has to subscribe again, as
            // OpenGUI(settings) does.
            FilePicked = null;
            _onCurrentDirectoryChanged = null;
            _filters.Clear();
            _isFilePicked = false;
            GUIElementGUIController.CloseGui();
            _fileBrowserIsActive = false;
        }

        /// <summary>
        /// Forwards the action of opening the gui depending on the given information about the caller
        /// </summary>
        public void OpenGUI(BrowserControlSettings settings)
        {
            // Ending a live session first clears the previous caller's callbacks and filters and
            // raises GUIClosedWithCloseButton for it.
            if (_fileBrowserIsActive)
            {
                CloseGUI();
            }
            // With a null anchor the previous anchor stays, initially this object's transform.
            if (settings.Anchor != null)
            {
                GuiAnchor = settings.Anchor;
            }
            FilePicked += settings.FilePicked;
            _closeAfterFilePick = settings.CloseWindowAfterFileWasPicked;
            _filters.Clear();
            // The settings list is copied, so later changes to settings.Filters do not affect the
            // open browser; a null Filters makes AddRange throw.
            _filters.AddRange(settings.Filters);
            _onCurrentDirectoryChanged = settings.DirectoryChanged;
            // Set before OpenGUI so the new DirectoryChanged callback receives the start
            // directory; OpenGUI then pushes it to the GUI once active.
            CurrentDirectory = settings.StartDirectory;
            _fileCategory = settings.FileCategory;
            OpenGUI();
            
        }

        private void UpdateController()
        {
            if (!_fileBrowserIsActive)
            {
                return;
            }
            
            // Combine filters
            List<ICalriNiaDirectoryContentFilter> combinedFilters = new(_filters);
            // Combined order: session filters first, then user filters.
            combinedFilters.AddRange(_userFilters);

            _fileBrowserGuiController.UpdateDirectory(CurrentDirectory, combinedFilters, DisableSwitchDirectories, _fileCategory);
        }
        
        private void PickDirectory(ICalriNiaDirectory directory)
        {
            if (DisableSwitchDirectories)
            {
                return;
            }

            if (directory == null)
                return;

            CurrentDirectory = directory;
            UpdateController();
        }
        
        private void SwitchParentDirectory(int levelUp)
        {
            if (DisableSwitchDirectories)
            {
                return;
            }

            // Each loop climbs one level and notifies the caller; when GetParentDirectory returns
            // the same instance, nothing changes. Example: levelUp 3 from a directory two levels
            // below a root that returns itself moves twice, and the third pass is a no-op.
            while (levelUp > 0)
            {
                ICalriNiaDirectory parentDirectory = CurrentDirectory.GetParentDirectory();

                if (ReferenceEquals(parentDirectory, CurrentDirectory) == false)
                {
                    CurrentDirectory = parentDirectory;
                }

                levelUp--;
            }

            // Runs even when levelUp is 0 or negative, refreshing the GUI without moving.
            UpdateController();
        }

        private async void PickFileAsync(ICalriNiaFile file)
        {
            try {
                // In demo scenes a disallowed file shows the notification, FilePicked is not
                // raised and the window stays open.
                if (_sceneManagementMediator.IsDemo)
                {
                    if (!await _demoAllowedFilesFilter.CheckIfAllowedAsync(file.FullSystemPath))
                    {
                         _notificationService.CreateNotification(DemoModeAcknowledgementNotificationContainer);
                        return;
                    }
                }

                FilePicked?.Invoke(file);
                // Set true around CloseGUI so the close is not treated as a cancel, then reset
                // whether or not the window closed.
                _isFilePicked = true;
                if (_closeAfterFilePick)
                {
                    CloseGUI();
                }

                _isFilePicked = false;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private async void PickFiles(List<ICalriNiaFile> files)
        {
            try {
                // Files are checked and raised one at a time; at the first disallowed file,
                // earlier files have already been raised and the method returns without closing.
                foreach (ICalriNiaFile file in files)
                {
                    if (_sceneManagementMediator.IsDemo)
                    {
                        if (!await _demoAllowedFilesFilter.CheckIfAllowedAsync(file.FullSystemPath))
                        {
                             _notificationService
                                .CreateNotification(DemoModeAcknowledgementNotificationContainer);
                            return;
                        }
                    }

                    FilePicked?.Invoke(file);
                }

                
                _isFilePicked = true;
                if (_closeAfterFilePick)
                {
                    CloseGUI();
                }

                _isFilePicked = false;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        
        /// <summary>
        /// Falls back to CalriNiaDirectory.ROOT when no directory is set or the directory is no
        /// longer on disk.
        /// </summary>
        private async UniTask<ICalriNiaDirectory> GetInitialBrowserDirectoryAsync()
        {
            // Captured before yielding; the null check below reads the field again, while Exists
            // uses this copy.
            ICalriNiaDirectory directory = _currentDirectory;
            await UniTask.Yield();

            // Directory.Exists runs on the thread pool to keep disk access off the main thread,
            // and the method switches back before returning because the caller sets Unity state.
            await UniTask.SwitchToTaskPool();

            // Check if directory is missing
            if (_currentDirectory == null || !Directory.Exists(directory.FullSystemPath))
            {
                //Directory is missing open ROOT instead
                directory = CalriNiaDirectory.ROOT;
            }

            await UniTask.SwitchToMainThread();
            return directory;
        }

        private async UniTask InitializeServicesAsync()
        {
            _notificationService = CalnoDex.NotificationService;
            ICalriNiaDirectory directory = await GetInitialBrowserDirectoryAsync();
            // Not followed by UpdateController; the directory reaches the GUI when OpenGUI runs.
            CurrentDirectory = directory;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Matches the subscription made in Initialize.
            _licensingService.SpaceLicenseChanged -= LicensingService_SpaceLicenseChanged;
        }
    }

    /// <summary>
    /// Options for one OpenGUI(settings) call; the browser copies each value when opening and keeps
    /// no reference to this object.
    /// </summary>
    public class BrowserControlSettings
    {
        /// <summary>
        /// Directory where the browser should start
        /// </summary>
        public ICalriNiaDirectory StartDirectory;

        /// <summary>
        /// Action to be called when a file is picked
        /// </summary>
        public Action<ICalriNiaFile> FilePicked;

        /// <summary>
        /// Action to be called when the current directory was changed
        /// </summary>
        public Action<ICalriNiaDirectory> DirectoryChanged;

        /// <summary>
        /// Optional anchor
        /// </summary>
        public Transform Anchor;

        /// <summary>
        /// List of filters - list given is at this point beyond the 'default' list
        /// which gets build by the file browser itself
        /// </summary>
        public List<ICalriNiaDirectoryContentFilter> Filters = new List<ICalriNiaDirectoryContentFilter>();

        /// <summary>
        /// Passed unchanged to the controller's UpdateDirectory on every refresh.
        /// </summary>
        public FileCategory FileCategory;
        /// <summary>
        /// Close GUI
        /// </summary>
        public bool CloseWindowAfterFileWasPicked = true;
    }
}
