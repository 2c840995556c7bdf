/*
 * Shows the welcome panel at startup once the settings, the hand menu bar and the scene view
 * manager are ready, and routes its buttons to the file browser, scene loader, license menu and
 * session window. Initialize fills WelcomeModel from the license service, product name, version
 * and stored settings. It then subscribes to the close events of the other windows and awaits
 * OpenWelcomePanelAsync, which may show a version panel before the welcome panel. While those
 * subscriptions hold, closing another window reopens the welcome panel; picking a file closes it
 * and drops them. Changes to WelcomeModel's show flags are written back to the settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Cysharp.Threading.Tasks;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.ARES.Systems.FileBrowser;
using CalriNia.ARES.Systems.HandMenu;
using CalriNia.ARES.Systems.LicenseManagement;
using CalriNia.ARES.Systems.MultiUser.SessionHandler;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.ARES.Systems.VersionChecker;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.FileIOService;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using Zenject;
using Application = UnityEngine.Application;
using CalnoDex = CalriNia.VeldeLin.Core.Application.CalnoDex;

namespace CalriNia.ARES.Systems.WelcomePanel
{
    /// <summary>
    /// Mediates WelcomePanel related input and output events to drive the welcome panel and the bridged scripts.
    /// </summary>
    public class WelcomePanelMediator : BaseCalriNiaGUIMediator
    {
        /// <summary>
        /// Containers passed to InitializeGuiParameters, which yields the controller used to open
        /// and close the panel.
        /// </summary>
        [SerializeField]
        private List<WelcomePanelContainer> _GUIContainers = new List<WelcomePanelContainer>();
        /// <summary>
        /// Axes whose Euler angle is zeroed when the welcome panel's rotation is copied onto
        /// GuiAnchor.
        /// </summary>
        [SerializeField]
        [EnumFlags]
        [Tooltip("Constrain rotation about an axis")]
        private AxisFlags _constraintOnRotation;
        /// <summary>
        /// The <see cref="SceneViewManager"/> that is used to manage the scene loading
        /// </summary>
        [SerializeField]
        private SceneViewManager _sceneViewManager;
        /// <summary>
        /// The <see cref="HandMenubarMediator"/> that manages the Hand Menu and its required components.
        /// </summary>
        [SerializeField]
        private HandMenubarMediator _handMenubarMediator;
        /// <summary>
        /// The <see cref="SettingsManager"/> that manages the application's settings.
        /// </summary>
        [SerializeField]
        private SettingsManager _settingsManager;

        /// <summary>
        /// The <see cref="LicenseMenuManager"/> that manages the license menu.
        /// </summary>
        [SerializeField]
        private LicenseMenuManager _licenseMenuManager;

        /// <summary>
        /// The <see cref="CalriNiaFileBrowser"/> that manages the file browser.
        /// </summary>
        [SerializeField]
        private CalriNiaFileBrowser _fileBrowser;

        /// <summary>
        /// The loading indicator shown while the Welcome Panel waits for the settings to be read
        /// </summary>
        [SerializeField]
        private GameObject _loadingIndicator;

        /// <summary>
        /// Injected fields; Initialize dereferences all four, so injection has to be complete
        /// before it runs.
        /// </summary>
        [Inject]
        private LicensingService _licensingService;

        [Inject]
        private SessionWindowHandler _sessionWindowHandler;

        [Inject]
        private WelcomeModel _welcomeModel;

        [Inject]
        private VersionCheckerMediator _versionMediator;

        /// <summary>
        /// Cast from the controller returned for the chosen container; OpenGUI and CloseGUI go
        /// through it.
        /// </summary>
        private WelcomePanelController _controller;

        /// <summary>
        /// Is set to true when the settings are read (or set to default when it is the first time)
        /// </summary>
        public bool IsSettingsUpdated;
        private const string ANCHOR_NAME = "GUIAnchor";
        /// <summary>
        /// Matches a version suffix such as "v2.3" or "v2.3_Preview"; GetAppName cuts the product
        /// name at the first match.
        /// </summary>
        private const string VERSION_REGEX = @"v(?<major>\d+)\.(?<minor>\d+)(?<preview>_Preview)?";

        private ICalnoDexSettingsProvider _settingsService => CalnoDex.ApplicationSettingsProvider;

        public override CalriNiaGUIActions SetGuiActions()
        {
            return new ARESWelcomePanelGUIActions();
        }

        public override async void Initialize()
        {
            base.Initialize();

            CreateGuiAnchor();
            InitializeGuiParameters(_GUIContainers, out WelcomePanelContainer GUIContainer, out ARESWelcomePanelGUIActions GUIActions, out IWelcomePanelController guiController);

            // Direct cast, so a controller of any other type throws InvalidCastException here.
            _controller = (WelcomePanelController)guiController;
            _welcomeModel.PropertyChanged += WelcomeModel_PropertyChanged;

            // If the license is already valid at start, the model is marked licensed once;
            // otherwise it follows later license changes.
            if (_licensingService.HasValidSpaceLicense)
            {
                _welcomeModel.IsSpaceLicensed = true;
            }
            else
            {
                _licensingService.SpaceLicenseChanged += LicensingService_SpaceLicenseChanged;
            }
            
            _welcomeModel.AppName = GetAppName();
            _welcomeModel.AppVersion = CalnoDex.GetVersion();

            // If settings are not ready yet, ReadSettings runs from the one-shot
            // SettingsInitialized handler, and OpenWelcomePanelAsync waits for it through
            // IsSettingsUpdated.
            if (_settingsService.IsInitialized)
            {
                ReadSettings();
            }
            else
            {
                _settingsManager.SettingsInitialized += SettingsManager_SettingsInitialized;
            }

            // These subscriptions are what reopen the welcome panel after another window closes;
            // CloseWelcomePanel removes them.
            _fileBrowser.GUIClosedWithCloseButton += FileBrowser_ClosedByCloseButton;
            _licenseMenuManager.ClosedGui += LicenseMenuManager_ClosedGui;
            _sessionWindowHandler.ClosedGui += SessionWindowHandler_ClosedGui;
            _fileBrowser.FilePicked += FileBrowser_FilePicked;

            // Initialize is async void, so its caller does not wait for the panel to open.
            await OpenWelcomePanelAsync();
        }

        private void LicensingService_SpaceLicenseChanged()
        {
            _welcomeModel.IsSpaceLicensed = _licensingService.HasValidSpaceLicense;
        }

        /// <summary>
        /// Returns the product name without its version suffix
        /// </summary>
        private string GetAppName()
        {
            string appName = Application.productName;
            Match versionMatch = Regex.Match(appName, VERSION_REGEX);
            if (versionMatch.Success)
            {
                // Example: "App v1.2_Preview" matches at index 4, giving "App " with its trailing
                // space kept; a name with no match is returned whole.
                appName = appName.Substring(0, versionMatch.Index);
            }
            return appName;
        }

        /// <summary>
        /// Opens the Welcome Panel when all initialization tasks are done
        /// </summary>
        private async UniTask OpenWelcomePanelAsync()
        {
            _loadingIndicator.SetActive(true);
            // Polls each frame until all three flags are true; there is no timeout, so the loading
            // indicator stays visible while any of them stays false.
            await UniTask.WaitUntil(() => IsSettingsUpdated
             && _welcomeModel.IsHandMenubarInitialized
             && _sceneViewManager.IsInitialized);
            _loadingIndicator.SetActive(false);

            // The version check runs before ShowVersionPanel is read; when the version panel
            // opens, the welcome panel waits for that panel's ClosedGui instead of opening now.
            if (await IsNewVersionAvailableAsync() && _welcomeModel.ShowVersionPanel)
            {
                _versionMediator.ClosedGui += VersionMediator_ClosedGui;
                _versionMediator.OpenVersionPanel();
                return;
            }

            if (_welcomeModel.ShowWelcomePanel)
            {
                OpenWelcomePanel();
            }
        }

        private void VersionMediator_ClosedGui(object sender, ICalriNiaGUIElement e)
        {
            // One-shot: the handler removes itself first, so later closings of the version panel
            // do not reopen the welcome panel.
            _versionMediator.ClosedGui -= VersionMediator_ClosedGui;
            OpenWelcomePanel();
        }

        private void OpenWelcomePanel()
        {
            OpenGUI();
        }

        private async UniTask<bool> IsNewVersionAvailableAsync()
        {
            bool isEstablished = await _versionMediator.CheckIfNewVersionAvailableAsync();
            // Any inequality between the version stored in settings and the online version counts
            // as new, and the check itself must also have succeeded.
            bool isNewVersionAvailable = _welcomeModel.LastAvailableVersion != _welcomeModel.AvailableOnlineVersion;

            return isEstablished && isNewVersionAvailable;
        }

        private void WelcomeModel_PropertyChanged(object sender, string propertyName)
        {
            var welcomeModel = sender as WelcomeModel;
            switch (propertyName)
            {
                // Only the two show flags are persisted; other model property changes are ignored
                // here.
                case nameof(welcomeModel.ShowWelcomePanel):
                    UpdateWelcomePanelSettings(welcomeModel.ShowWelcomePanel);
                    break;

                case nameof(welcomeModel.ShowVersionPanel):
                    UpdateVersionPanelSettings(welcomeModel);
                    break;
            }
        }

        private void UpdateVersionPanelSettings(WelcomeModel welcomeModel)
        {
            bool lastShowVersionPanelSettings = _settingsService.GetShowVersionPanel();
            string lastAvailableVersion = _settingsService.GetLastAvailableAppVersion();

            // Each value is saved only when it differs from the stored one, so one call can save
            // zero, one or two times.
            if (lastShowVersionPanelSettings != welcomeModel.ShowVersionPanel)
            {
                _settingsManager.SetShowVersionChecker(welcomeModel.ShowVersionPanel);
                _settingsManager.SaveAllSettings();
            }
            if (lastAvailableVersion != welcomeModel.LastAvailableVersion)
            {
                _settingsManager.SetLastAvailableAppVersion(welcomeModel.LastAvailableVersion);
                _settingsManager.SaveAllSettings();
            }
        }

        private void CreateGuiAnchor()
        {
            var guiAnchor = new GameObject(ANCHOR_NAME);
            // Child of this mediator; AdjustAnchor and AdjustMenuTransform move it to the welcome
            // panel before other windows are placed at it.
            guiAnchor.transform.SetParent(transform);
            GuiAnchor = guiAnchor.transform;
        }

        private void SettingsManager_SettingsInitialized()
        {
            // Unsubscribes first so that only the first initialization is handled.
            _settingsManager.SettingsInitialized -= SettingsManager_SettingsInitialized;
            ReadSettings();
        }
        private void ReadSettings()
        {
            _welcomeModel.ShowVersionPanel = _settingsService.GetShowVersionPanel();
            _welcomeModel.LastAvailableVersion = _settingsService.GetLastAvailableAppVersion();
            _welcomeModel.ShowWelcomePanel = _settingsManager.GetShowWelcomePanel();

            // Set last, after the model holds all three values, since OpenWelcomePanelAsync
            // continues as soon as this is true.
            IsSettingsUpdated = true;
        }

        private void UpdateWelcomePanelSettings(bool newShowWelcomePanelAtStart)
        {
            // Skips the save when the stored value already matches.
            if (_settingsManager.GetShowWelcomePanel() == newShowWelcomePanelAtStart)
            {
                return;
            }
            _settingsManager.SetShowWelcomePanel(newShowWelcomePanelAtStart);
            _settingsManager.SaveAllSettings();
        }

        private void LicenseMenuManager_ClosedGui(object sender, ICalriNiaGUIElement guiElement)
        {
            OpenWelcomePanel();
        }


        private void SessionWindowHandler_ClosedGui(object sender, ICalriNiaGUIElement guiElement)
        {
            OpenWelcomePanel();
        }

        private void FileBrowser_ClosedByCloseButton()
        {
            OpenWelcomePanel();
        }

        private void FileBrowser_FilePicked(ICalriNiaFile pickedFile)
        {
            // Picking a file ends the welcome flow: unlike CloseGUI, CloseWelcomePanel drops the
            // reopen subscriptions.
            CloseWelcomePanel();
        }

        public override void OpenGUI() => _controller.OpenGUI();

        public void CloseWelcomePanel()
        {
            // After these removals, closing the file browser, license menu or session window no
            // longer reopens the welcome panel.
            _fileBrowser.GUIClosedWithCloseButton -= FileBrowser_ClosedByCloseButton;
            _licenseMenuManager.ClosedGui -= LicenseMenuManager_ClosedGui;
            _sessionWindowHandler.ClosedGui -= SessionWindowHandler_ClosedGui;
            _fileBrowser.FilePicked -= FileBrowser_FilePicked;

            CloseGUI();
        }

        public override void CloseGUI()
        {
            _controller.CloseGui();
        }

        /// <summary>
        /// Uses CloseGUI, not CloseWelcomePanel, so closing the browser with its close button
        /// brings the welcome panel back.
        /// </summary>
        public async UniTask OpenFileImporterAsync()
        {
            CloseGUI();
            AdjustAnchor();
            await _sceneViewManager.OpenFileBrowserAsync(GuiAnchor);
        }

        private void AdjustAnchor()
        {
            RectTransform transform = _welcomeModel.WelcomePanelAnchor;

            GuiAnchor.position = transform.position;
            GuiAnchor.rotation = GetRotationAfterConstraint(transform);
            // Scale is set explicitly because only position and rotation are copied from the panel
            // anchor.
            GuiAnchor.localScale = new Vector3(0.001f, 0.001f, 0.001f);

            _fileBrowser.SetGUIAnchor(GuiAnchor);
        }

        private void AdjustMenuTransform(MainMenuItemId menuId)
        {
            RectTransform transform = _welcomeModel.WelcomePanelAnchor;

            GuiAnchor.position = transform.position;
            GuiAnchor.rotation = GetRotationAfterConstraint(transform);
            SetMenuTransform(menuId);
        }

        /// <summary>
        /// Finds the first menu registered under menuId, detaches it, clears its anchor and places
        /// it at GuiAnchor; a missing dictionary or menu leaves everything unchanged.
        /// </summary>
        private void SetMenuTransform(MainMenuItemId menuId)
        {
            var allMenus = _handMenubarMediator.AllMenus;

            if (allMenus is null)
            {
                return;
            }

            // Reverse lookup by value across all menus; FirstOrDefault yields null when no menu
            // has this id.
            var targetedMenu = allMenus.Keys.FirstOrDefault(menu => allMenus[menu] == menuId);
            if (targetedMenu == null)
            {
                return;
            }

            targetedMenu.SetAttachedState(false);
            targetedMenu.SetAnchor(null);

            var menuTransform = targetedMenu.transform;
            menuTransform.position = GuiAnchor.position;
            menuTransform.rotation = GuiAnchor.rotation;
        }

        public void OpenSceneLoader()
        {
            CloseGUI();
            AdjustAnchor();
            _sceneViewManager.OpenSpaceFileBrowser(GuiAnchor);
        }

        public void OpenLicensePanel()
        {
            // The welcome panel is only hidden here, so closing the license menu reopens it
            // through LicenseMenuManager_ClosedGui.
            CloseGUI();
            _licenseMenuManager.OpenGUI();
            AdjustMenuTransform(MainMenuItemId.License);
        }

        public void OpenSessionWindow()
        {
            CloseGUI();
            _sessionWindowHandler.OpenGUI();
            AdjustMenuTransform(MainMenuItemId.MultiUserSession);
        }

        /// <summary>
        /// Example: panel angles (10, 45, 5) with X and Z flagged give (0, 45, 0), keeping only the
        /// yaw.
        /// </summary>
        private Quaternion GetRotationAfterConstraint(RectTransform sentTransform)
        {
            var adjustedRotation = sentTransform.transform.eulerAngles;

            if (_constraintOnRotation.IsMaskSet(AxisFlags.XAxis))
            {
                adjustedRotation.x = 0f;
            }

            if (_constraintOnRotation.IsMaskSet(AxisFlags.YAxis))
            {
                adjustedRotation.y = 0f;
            }

            if (_constraintOnRotation.IsMaskSet(AxisFlags.ZAxis))
            {
                adjustedRotation.z = 0f;
            }

            return Quaternion.Euler(adjustedRotation);
        }
    }
}
