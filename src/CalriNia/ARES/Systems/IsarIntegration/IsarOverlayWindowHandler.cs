/*
 * Drives an overlay window that is shown only when the app runs under Isar. Once the settings
 * provider reports it is initialized, the handler takes the first serialized GUI container and
 * builds its GUI controller. It then hands that controller the app UI transform, the language list
 * and the enabled tabs, and either opens the window or schedules its own GameObject for
 * destruction. Switching tabs closes the previous tab mediator before opening the next one.
 * Connection changes and XR platform changes both reach the controller as a stream status paired
 * with whether the remote device is among the supported flags, and the event subscriptions are
 * removed in OnDestroy.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Utilities.EnumUtils;
using UnityEngine;
using Zenject;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Utilities;
using UnityEngine.Localization.Settings;
using CalriNia.ARES.Systems.AppInitialization;
using CalriNia.ARES.Systems.Localization;
using CalriNia.VeldeLin.Core.Platform;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayWindowHandler : BaseCalriNiaGUIMediator
    {
        /// <summary>
        /// Flags field, so several device models can be enabled at once; Supports tests the remote
        /// device against it.
        /// </summary>
        [SerializeField] [EnumFlags] private DeviceModel _supportedDeviceModel;

        #region Connection to the AppInitialization and Localization

        private IsarPreparationMediator _isarPreparation;
        public IsarPreparationMediator IsarPreparation => _isarPreparation;

        /// <summary>
        /// Called by Zenject; InitializeSelf later subscribes to events on both injected mediators,
        /// so they must be set before it runs.
        /// </summary>
        [Inject]
        private void Inject(IsarPreparationMediator isarPreparation, LocalizationToolMediator localizationToolMediator)
        {
            _isarPreparation = isarPreparation;
            _localizationToolMediator = localizationToolMediator;
        }

        /// <summary>
        /// Only the first entry is used, and InitializeSelf calls First(), which throws if this
        /// list is empty.
        /// </summary>
        [SerializeField] private List<IsarOverlayWindowHandlerGUIContainer> _GUIContainers = new();

        #endregion

        #region GUI Elements

        private LocalizationToolMediator _localizationToolMediator;

        private ICalriNiaPlatformProvider _platformProvider;

        private IIsarOverLayGUIController _overlayGuiController;
        public IIsarOverLayGUIController GUIElementGUIController => _overlayGuiController;
        public IsarOverlayWindow IsarOverlayWindow => GUIElementGUIController.IsarOverlayWindow;

        private IsarOverlayWindowHandlerGUIContainer _guiContainer;

        /// <summary>
        /// Makes OpenGUI and CloseGUI idempotent, so a repeated call neither reopens nor recloses
        /// the window and its tab.
        /// </summary>
        private bool _isGUIOpen = false;

        [SerializeField] List<IsarOverlayWindowTabsContainer> _tabContainers = new List<IsarOverlayWindowTabsContainer>();

        /// <summary>
        /// None while the window is closed or before any tab has been chosen.
        /// </summary>
        public IsarOverlayTabType CurrentTabType { get; private set; } = IsarOverlayTabType.None;
        [SerializeField] private IsarOverlayTabType _startTab = IsarOverlayTabType.None;

        private IsarOverlayWindowTabsContainer _currentTabContainer;

        [SerializeField] private List<IsarOverlayLanguageDeterminationContainer> _languageContainers =
            new List<IsarOverlayLanguageDeterminationContainer>();

        private bool _settingsInitialized = false;

        #endregion

        #region Common

        protected override void OnAllServicesRegistered(CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            base.OnAllServicesRegistered(eventArgs);
            // Defers setup until the settings provider service has finished initializing, because
            // InitializeSelf reads SettingsProvider state.
            RegisterToServiceInitializationCompleted<ICalnoDexSettingsProvider>(
                OnRequiredServicesInitialized);
        }

        private void OnRequiredServicesInitialized(CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            // If the settings are still not initialized, this callback returns and setup does not
            // run from here.
            if (!SettingsProvider.IsInitialized)
            {
                return;
            }

            InitializeSelf();
        }

        private void InitializeSelf()
        {
            _guiContainer = _GUIContainers.First();

            IsarOverlayWindowHandlerActions isarOverlayWindowHandlerActions = default;

            // The container goes in and comes back as an out value together with the actions and
            // controller; _overlayGuiController must be assigned here because every later step
            // calls into it.
            InitializeGuiParameters(_guiContainer, out _guiContainer, out isarOverlayWindowHandlerActions,
                out _overlayGuiController, false);

            InitializeAppWorldService();

            InitializeApplicationSettingsProvider();

            _overlayGuiController.InitializeLanguages(_languageContainers);
            InitializeTabs();
            // Runs after InitializeTabs because OpenGUI immediately opens the start tab, which
            // must already be registered.
            InitializePerIsarDetection();
            // The subscriptions below are made even when InitializePerIsarDetection has just
            // scheduled this object for destruction.
            _isarPreparation.OnConnectionChanged += IsarPreparationMediator_ConnectionStateChanged;

            _platformProvider = CalnoDex.GetService<ICalriNiaPlatformProvider>();
            _platformProvider.XrPlatformChanged += PlatformProvider_XrPlatformChanged;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Null checks cover an object destroyed before injection or before InitializeSelf ran.
            if (_isarPreparation != null)
            {
                _isarPreparation.OnConnectionChanged -= IsarPreparationMediator_ConnectionStateChanged;
            }

            if (_platformProvider != null)
            {
                _platformProvider.XrPlatformChanged -= PlatformProvider_XrPlatformChanged;
            }

            if (_localizationToolMediator != null)
            {
                _localizationToolMediator.LocalizationInitialized -= LocalizationToolMediator_SettingsChanged;
            }
        }

        #endregion

        #region GUIElement IGUIHandler callbacks

        public override CalriNiaGUIActions SetGuiActions()
        {
            return new IsarOverlayWindowHandlerActions()
            {
                CloseGUI = CloseGUI,
                ChangeTab = OnChangeTab,
                OnPanelParentDetermination = OnPanelParentDetermination,
                OnLanguageChanged = OnChangeLanguage,
            };
        }

        public override void OpenGUI()
        {
            if (_isGUIOpen)
            {
                return;
            }

            _isGUIOpen = true;

            GUIElementGUIController.OpenGUI();
            // Shows the configured start tab; if no enabled container has that type, only the
            // selection and CurrentTabType change.
            OnChangeTab(_startTab);
        }

        public override void CloseGUI()
        {
            if (!_isGUIOpen)
            {
                return;
            }

            _isGUIOpen = false;

            // Closes the current tab mediator before the window itself is closed.
            OnChangeTab(IsarOverlayTabType.None);

            GUIElementGUIController.CloseGui();
        }

        private void OnChangeTab(IsarOverlayTabType tabType)
        {
            // Requesting the tab that is already open does nothing; with no open tab the null
            // comparison is false, so the switch proceeds.
            if (_currentTabContainer?.TabMediator.IsarOverlayDefinition.Type == tabType)
            {
                return;
            }

            _currentTabContainer?.TabMediator.CloseGUI();
            _currentTabContainer =
                _tabContainers.FirstOrDefault(c => c.TabMediator.IsarOverlayDefinition.Type == tabType && c.Use);
            _currentTabContainer?.TabMediator.OpenGUI();

            // Selection and CurrentTabType are updated even when no container matched.
            GUIElementGUIController.SetSelected(tabType);
            CurrentTabType = tabType;
        }

        private void OnChangeLanguage(int languageID)
        {
            _localizationToolMediator.SetLanguage(languageID, true);
            // Mirrors the chosen index in the dropdown after the localization mediator has been
            // told.
            _overlayGuiController.SetLanguageDropDown(languageID);
        }

        private void OnPanelParentDetermination(Transform target)
        {
            // Every container receives the panel parent, including ones whose Use flag is off.
            foreach (IsarOverlayWindowTabsContainer tabContainer in _tabContainers)
            {
                tabContainer.TabMediator.InitializePanel(target);
            }
        }

        #endregion

        #region Initialization Steps

        private void InitializePerIsarDetection()
        {
            if (!CalnoDex.IsIsar)
            {
                // Outside Isar the window never opens, and this GameObject is destroyed after one
                // second.
                Destroy(gameObject, 1.0f);
                return;
            }

            OpenGUI();
        }

        private void InitializeAppWorldService()
        {
            IVeldeLinWorldService appWorldService = CalnoDex.AppWorldService;
            _overlayGuiController.PassOverlayParentTransform(appWorldService.AppUi);
        }

        private void InitializeApplicationSettingsProvider()
        {
            // Subscribes before the check so that a later localization initialization still
            // updates the dropdown; if the settings are already initialized, the current index is
            // applied at once.
            _localizationToolMediator.LocalizationInitialized += LocalizationToolMediator_SettingsChanged;

            if (SettingsProvider.IsInitialized)
            {
                _overlayGuiController.SetLanguageDropDown(_localizationToolMediator.CurrentLanguageIndex);
            }
        }

        private void InitializeTabs()
        {
            foreach (IsarOverlayWindowTabsContainer tabContainer in _tabContainers)
            {
                if (!tabContainer.Use)
                {
                    continue;
                }

                // Only enabled tabs are registered for instantiation, which matches the Use filter
                // in OnChangeTab.
                GUIElementGUIController.AddTabForInstantiating(tabContainer.TabMediator.IsarOverlayDefinition);
            }
        }

        #endregion

        #region Events

        private void LocalizationToolMediator_SettingsChanged(int currentIndex)
        {
            _settingsInitialized = true;
            _overlayGuiController.SetLanguageDropDown(currentIndex);
        }

        #endregion

        #region PassThrough

        private void IsarPreparationMediator_ConnectionStateChanged(IsarConnectionStatus status)
        {
            // Pairs the new connection status with the last known XR availability, which stays
            // true until a platform change reports an unsupported device.
            _overlayGuiController.SetStreamStatus(status, _isXrViewAvailable);
        }

        private void PlatformProvider_XrPlatformChanged(object sender, ICalriNiaXRPlatform xrPlatform)
        {
            EventTrigger(xrPlatform.RemoteDevice);
        }

        private void EventTrigger(DeviceModel device)
        {
            SetXrViewAvailable(Supports(device));
        }

        private bool Supports(DeviceModel deviceModel)
        {
            // True when the remote device's flag is set in the serialized supported-models mask.
            return _supportedDeviceModel.IsFlagSet(deviceModel);
        }

        public void SetXrViewAvailable(bool isAvailable)
        {
            // Calls that arrive before InitializeSelf has created the controller are dropped
            // without storing the availability value.
            if (_overlayGuiController == null)
            {
                return;
            }

            _isXrViewAvailable = isAvailable;
            _overlayGuiController.SetStreamStatus(_isarPreparation.ConnectionStatus, _isXrViewAvailable);
        }

        private bool _isXrViewAvailable = true;

        #endregion
    }

    [System.Serializable]
    public class IsarOverlayLanguageDeterminationContainer
    {
        public string Language;
        public Sprite LanguageFlag;
    }

    /// <summary>
    /// SetGuiActions returns this set, routing the window's tab, panel-parent and language events
    /// back to handler methods.
    /// </summary>
    public class IsarOverlayWindowHandlerActions : CalriNiaGUIActions
    {
        public System.Action<IsarOverlayTabType> ChangeTab;
        public System.Action<Transform> OnPanelParentDetermination;
        public System.Action<int> OnLanguageChanged;
    }

    [System.Serializable]
    public class IsarOverlayWindowHandlerGUIContainer : BaseCalnoDexGUIContainer
    {
        /// <summary>
        /// Restricts the type chosen in the inspector to implementations of
        /// IIsarOverLayGUIController.
        /// </summary>
        [Implements(typeof(IIsarOverLayGUIController), TypeGrouping.None)]
        [SerializeField]
        private SystemType _GUIController;

        [SerializeField]
        private IsarOverlayWindowHandlerGUIProfile _GUIProfile;

        /// <summary>
        /// Copies this container's specifically typed serialized values into the base container's
        /// fields of the same names.
        /// </summary>
        public override void PassParametersToParentClassContainer()
        {
            base._GUIController = _GUIController;
            base._GUIProfile = _GUIProfile;
        }
    }
}
