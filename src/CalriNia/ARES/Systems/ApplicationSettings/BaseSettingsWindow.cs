/*
 * Runs a settings window on top of the settings provider and the settings saver. Once the provider
 * registers, it builds one category container per configuration in a master container: index 0
 * when T is SettingsManager, index 1 otherwise. Initialize wires the GUI controller, the
 * notification and user services, and the confirmation popups, then waits for the saver. When the
 * saver is ready, GetSettingsFromService keeps only the tabs with at least one exposed setting and
 * raises SettingsInitialized. After that, GUI actions write typed values, and save, reset or undo
 * go through the saver under the current menu's name. One-shot handlers on the saver's events
 * refresh the visible page or clear the dirty flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Definitions.NotificationService;
using CalriNia.VeldeLin.Definitions.UserManagementService;
using CalriNia.VeldeLin.Utilities;
using CalriNia.Services;
using CalriNia.Services.ApplicationSettingsProvider;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Scripting;
using Debug = UnityEngine.Debug;
using TypeUtils = CalriNia.VeldeLin.Utilities.TypeUtils;

namespace CalriNia.ARES.Systems.ApplicationSettings
{

    public abstract class BaseSettingsWindow<T> : BaseCalriNiaGUIMediator where T : BaseCalriNiaGUIMediator
    {
        #region Public Fields

        public event Action SettingsInitialized;
        public bool IsSettingsInitialized => _isSettingsInitialized;
        public event Action SettingGuiOpened;
        public event Action SettingGuiReset;
        public event Action SettingGuiUndo;
        public event Action SettingGuiSaved;

        #endregion

        #region Overrides of CalriNiaGUIMediator

        /// <summary>
        /// Get the select actions.
        /// </summary>
        /// <returns>Actions for gui.</returns>
        public override CalriNiaGUIActions SetGuiActions()
        {
            // Each GUI callback is routed to a handler here; close and reset go through
            // confirmation popups rather than acting at once.
            return new SettingsGUIActions<T>
            {
                CloseGUI = Gui_Close,
                SaveAllSettings = Gui_SaveAll,
                ResetAllSettings = Gui_Reset,
                SaveSettingsContainer = Gui_Save,
                LoadSettingsContainer = Gui_Load,
                SetSettingsValue = Gui_SetValue,
            };
        }

        protected void Gui_Close()
        {
            InstantiateCloseButtonNotification();
        }
        protected void Gui_SaveAll()
        {
            SaveAllSettingsAndCloseGUI();
        }

        protected void Gui_Reset()
        {
            InstantiateResetButtonNotification();
        }
        protected void Gui_Save(ICategorySettingsContainer container)
        {
            SaveSettingsContainer(container);
        }
        protected void Gui_Load(string containerName)
        {
            LoadSettingsContainer(containerName);
        }
        protected void Gui_SetValue(string category, string key, object value, Type type)
        {
            SetSettingsValue(category, key, value, type);
        }

        protected override void OnAllServicesRegistered(CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            base.OnAllServicesRegistered(eventArgs);
            // Building containers has to wait until the settings provider itself reports that it
            // is initialized.
            RegisterToServiceSelfInitialization<ICalnoDexSettingsProvider>(SettingsProvider_Initialized);
        }

        private void SettingsProvider_Initialized(CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            Queue<ICategorySettingsContainer> settingContainers = new Queue<ICategorySettingsContainer>();
            var masterContainer = GetMasterContainer();
            if (masterContainer != null)
            {
                // Each configuration becomes a runtime container carrying the header icon and the
                // localized titles later used for the tab strip.
                foreach (var containerConfiguration in masterContainer?.MasterSettingsContainerConfiguration.DetermineSettingsContainerConfigurations().Values)
                {
                    CategorySettingsContainer container = new CategorySettingsContainer(containerConfiguration);
                    CategorySettingsContainerConfiguration config = containerConfiguration as CategorySettingsContainerConfiguration;
                    container.HeaderIcon = config.HeaderIcon;
                    container.CategoryTitleString = config.CategoryTitleString;
                    container.ContentTitleString = config.ContentTitleString;
                    settingContainers.Enqueue(container);
                }
            }
            // The flag is true for every window type other than SettingsManager.
            SettingsProvider.InitializeSettingsContainers(settingContainers, typeof(T) != typeof(SettingsManager));
        }

        private IMasterSettingsContainer GetMasterContainer()
        {
            if (typeof(T) == typeof(SettingsManager))
            {
                // The master container is chosen by position: slot 0 serves SettingsManager and
                // slot 1 serves every other T.
                return SettingsProvider.GetAllMasterContainers()[0];
            }
            return SettingsProvider.GetAllMasterContainers()[1];

        }

        private SettingMenusMediators _currentMenu
        {
            get
            {
                // The hand-menu controller makes this HandMenu; anything else counts as
                // SettingMenu. The enum name is passed to the saver for save, reset and undo.
                if (_GUIElementGUIController is HandMenuSettings.HandMenuSettingsGUIController)
                {
                    return SettingMenusMediators.HandMenu;
                }
                return SettingMenusMediators.SettingMenu;
            }
        }

        /// <summary>
        /// Opens the settings window on the first settings tab.
        /// </summary>
        public override void OpenGUI()
        {
            // The window always opens on the first visible tab, so _settingTabs must be filled by
            // GetSettingsFromService first.
            InitSettingsWindow(_settingTabs[0]);
            SettingGuiOpened?.Invoke();
            // Opening the window starts a clean session, so closing right away asks for no
            // confirmation.
            _isDirty = false;
        }

        /// <summary>
        ///GUI close function
        /// </summary>
        public override void CloseGUI()
        {
            // Closing goes to the controller's confirmed close; the dirty check happens earlier,
            // in InstantiateCloseButtonNotification.
            _GUIElementGUIController.CloseGUIWithSettingsSaveStateConfirmed();
        }

        /// <summary>
        /// Function to run right after all services are initialized, and all mediators are created.
        /// Bring up values saved on cache and/or read from file.
        /// </summary>
        public override void Initialize()
        {
            Stopwatch timer = new Stopwatch();
            timer.Start();

            InitializeGuiParameters<SettingsManagerGUIContainer<T>, SettingsGUIActions<T>, IARESSettingsGUIController>(GUIContainers, out _activeGuiContainer, out _guiActions, out var guiElementGUIController);
            _GUIElementGUIController = guiElementGUIController;
            GetNotificationService();
            GetUserManagementService();
            InitializeNotificationContainers();
            _userManagementService.NewCurrentUser += UserManagement_CurrentUserChanged;
            _userManagementService.CurrentUserAccountPropertyUpdated += UserManagement_UserAccountPropertyChanged;
            // The handler is subscribed before QuerySettingsSaver. If the saver has already
            // finished, GetSettingsFromService runs synchronously and the event would otherwise be
            // missed.
            SettingsInitialized += Settings_Initialized;

            QuerySettingsSaver();
            _settingsSaver.CanThrowSettingsNotFoundNotification = true;

            timer.Stop();
        }

        private void UserManagement_CurrentUserChanged(ICalriNiaUserAccount newUser)
        {
            ChangeCurrentUser(newUser);
        }

        private void Settings_Initialized()
        {
            // The handler unsubscribes itself, so it runs only for the first initialization.
            SettingsInitialized -= Settings_Initialized;
            ICalriNiaUserAccount currentUser = _userManagementService.GetCurrentUser();
            ChangeCurrentUser(currentUser);
        }

        private void ChangeCurrentUser(ICalriNiaUserAccount newUser)
        {
            // A null user refreshes nothing.
            if (newUser != null)
            {
                UpdateCurrentContainerPage();
            }
        }

        private void UserManagement_UserAccountPropertyChanged(object sender, UserAccountPropertyEventArgs args)
        {
            // Only a display-name change triggers a page refresh; every other account property is
            // ignored.
            if (args.UserAccountPropertyInterfaceType != typeof(IDisplayNameUserAccountProperty))
            {
                return;
            }
            ICalriNiaUserAccount currentUser = _userManagementService.GetCurrentUser();
            ChangeCurrentUser(currentUser);
        }

        private void QuerySettingsSaver()
        {
            // If the saver is still loading, fetching is deferred to its InitializationFinished
            // event; otherwise it happens immediately.
            if (!_settingsSaver.IsInitializationFinished)
            {
                _settingsSaver.InitializationFinished += GetSettingsFromService;
                return;
            }
            GetSettingsFromService();
        }

        private void GetUserManagementService()
        {
            _userManagementService = CalnoDex.UserManagementService;
        }

        private void GetNotificationService()
        {
            _notificationService = CalnoDex.GetService<ICalriNiaNotificationService>();
        }

        private void GetSettingsFromService()
        {

            // Tabs start as every sub-container key. A key is dropped when its container has no
            // exposed item with a non-null key; for example, a category whose three items all have
            // IsExposed false gets no tab.
            var settingscontainers = GetMasterContainer().SubSettingsContainers;
            _settingTabs = new List<string>(settingscontainers.Keys);
            foreach (var containerkey in settingscontainers.Keys)
            {
                var settings = settingscontainers[containerkey].SettingsRaw;
                if (settings.Keys.Count(containerKey => containerKey is { } && settings[containerKey].IsExposed) <= 0)
                {
                    _settingTabs.Remove(containerkey);
                }
            }
            _isSettingsInitialized = true;
            SettingsInitialized?.Invoke();
        }

        private void InitializeNotificationContainers()
        {
            // A missing user-specific settings file is reported by a popup whose single button
            // saves all settings.
            _settingsSaver.NoUserSpecificSettingsFound += InstantiateSettingsLoadFailedNotification;
            LoadFailedNotification.AssignCallbacksToButtons(SaveAllSettings);
            ResetButtonNotification.AssignCallbacksToButtons(ResetAllSettings, NotificationCancelAction);
            // The close popup offers three paths: save then close, undo then close, or cancel,
            // which does nothing.
            CloseButtonNotification.AssignCallbacksToButtons(SaveAllSettingsAndCloseGUI, UndoSettingsAndCloseGUI, NotificationCancelAction);
        }

        private void InstantiateSettingsLoadFailedNotification()
        {
            _notificationService.CreateNotification(LoadFailedNotification);
        }

        private void InstantiateResetButtonNotification()
        {
            _notificationService.CreateNotification(ResetButtonNotification);
        }

        private void InstantiateCloseButtonNotification()
        {
            // Only unsaved changes bring up the save, undo or cancel popup; a clean window closes
            // directly.
            if (_isDirty)
            {
                _notificationService.CreateNotification(CloseButtonNotification);
            }
            else
            {
                CloseGUI();
            }
        }

        private void NotificationCancelAction()
        {
            //Intentional
        }

        private void ResetAllSettings()
        {
            // The listeners go first: what they store (the VR page its surrounding) is saved
            // before the reset reads the default files, as the saver runs the two in turn.
            SettingGuiReset?.Invoke();
            // The refresh handler is added before the reset starts, so the page shows the defaults
            // once the saver reports completion.
            _settingsSaver.AllSettingsReset += UpdateCurrentContainerPage;
            _settingsSaver.ResetAllSettings(_currentMenu.ToString());
        }

        private void UpdateCurrentContainerPage()
        {
            // With no page on display there is nothing to refresh, and the method returns before
            // unsubscribing.
            var currentContainerName = _GUIElementGUIController?.CurrentPresentedContainer;
            if (currentContainerName == null)
            {
                return;
            }
            SettingsProvider.TryGetContainer(currentContainerName, out var currentPageContainer);
            _GUIElementGUIController.UpdateContentPageValues(currentPageContainer);
            // Removing the handler makes one reset refresh the page once. When called directly
            // from ChangeCurrentUser, the removal is a no-op.
            _settingsSaver.AllSettingsReset -= UpdateCurrentContainerPage;
        }

        private void UndoSettingsAndCloseGUI()
        {
            // As with reset, the one-shot refresh is hooked up before the undo starts, so the
            // restored values reach the visible page.
            _settingsSaver.AllSettingsReset += SettingsSaver_AllSettingsReset;
            _settingsSaver.UndoAllSettings(_currentMenu.ToString());
            SettingGuiUndo?.Invoke();
            CloseGUI();
        }

        private void SettingsSaver_AllSettingsReset()
        {
            var currentContainerName = _GUIElementGUIController?.CurrentPresentedContainer;
            if (currentContainerName == null)
            {
                return;
            }
            SettingsProvider.TryGetContainer(currentContainerName, out var currentPageContainer);
            _GUIElementGUIController.UpdateContentPageValues(currentPageContainer);
            _settingsSaver.AllSettingsReset -= SettingsSaver_AllSettingsReset;
        }

        public void SaveAllSettings()
        {
            SaveAllSettings(OnAllSettingsSaved);
        }

        /// <summary>
        /// The callback is attached before the save starts so it sees AllSettingsSaved; each
        /// callback passed here removes itself when it runs.
        /// </summary>
        private void SaveAllSettings(Action callback)
        {
            if (callback != null)
            {
                _settingsSaver.AllSettingsSaved += callback;
            }
            _settingsSaver.SaveAllSettings(_currentMenu.ToString());
        }

        private void OnAllSettingsSaved()
        {
            _isDirty = false;
            _settingsSaver.AllSettingsSaved -= OnAllSettingsSaved;
        }
        protected void SaveAllSettingsAndCloseGUI()
        {
            SaveAllSettings(OnAllSettingsSavedCloseGUI);
        }
        private void OnAllSettingsSavedCloseGUI()
        {
            // This reuses the plain save handler to clear _isDirty. Its self-removal does nothing
            // here because only this close variant was subscribed.
            OnAllSettingsSaved();
            CloseGUI();
            _settingsSaver.AllSettingsSaved -= OnAllSettingsSavedCloseGUI;
            SettingGuiSaved?.Invoke();
        }

        public void SetSettingsValue(string category, string key, object value, Type type)
        {
            // The declared type is checked against SupportedTypes first; after that, the runtime
            // type of value picks the generic SetSettings overload, so the provider receives a
            // typed value rather than an object.
            if (SupportedTypes.Contains(type))
            {
                switch (value)
                {
                    case bool b:
                        SetSettings(category, key, b);
                        break;
                    case string s:
                        SetSettings(category, key, s);
                        break;
                    case int i:
                        SetSettings(category, key, i);
                        break;
                    case float f:
                        SetSettings(category, key, f);
                        break;
                    case Vector3 vector3:
                        SetSettings(category, key, vector3);
                        break;
                    case Vector2 vector2:
                        SetSettings(category, key, vector2);
                        break;
                    case Quaternion quaternion:
                        SetSettings(category, key, quaternion);
                        break;
                    case TypeUtils.RangeFloat rangeFloat:
                        SetSettings(category, key, rangeFloat);
                        break;
                    case TypeUtils.RangeInt rangeInt:
                        SetSettings(category, key, rangeInt);
                        break;
                    case MultiToggle multiToggle:
                        SetSettings(category, key, multiToggle);
                        break;
                    case Enum _:
                        // Enum values are stored as their int value.
                        SetSettings(category, key, (int)value);
                        break;
                    case MultiEnum multiEnum:
                        SetSettings(category, key, multiEnum);
                        break;
                    default:
                        // A value whose runtime type matches no case is ignored without a log.
                        break;
                }
            }
            else
                Debug.LogError($"Type is not supported:{type}", this);
        }
        private void InitSettingsWindow(string containerName)
        {
            // An unknown or null first container leaves the window unopened.
            if (!SettingsProvider.TryGetContainer(containerName, out var container) || container == null)
            {
                return;
            }
            // The title list and icon list skip categories without a tab, so hidden categories get
            // no header entry.
            List<LocalizedString> titles = GetSettingCategoryLocaIds();
            List<Texture2D> icons = GetSettingsCategoryIcons();
            _GUIElementGUIController.OpenGUI(_settingTabs, titles, icons, container);
            // Dirty is cleared again through the provider's main-thread queue, after the
            // controller has been handed the container.
            SettingsProvider.RunOnMainThread(() =>
            {
                _isDirty = false;
            });
        }

        private List<Texture2D> GetSettingsCategoryIcons()
        {
            List<Texture2D> titles = new List<Texture2D>();
            foreach (var settingCategory in GetMasterContainer().SubSettingsContainers.Values)
            {
                if (_settingTabs.Contains(settingCategory.Category))
                {
                    titles.Add(((CategorySettingsContainer)settingCategory).HeaderIcon);
                }
            }

            return titles;
        }

        private void LoadSettingsContainer(string containerName)
        {
            SettingsProvider.TryGetContainer(containerName, out var container);
            _GUIElementGUIController.InitializeContentPage(container);
        }

        private List<LocalizedString> GetSettingCategoryLocaIds()
        {
            List<LocalizedString> titles = new List<LocalizedString>();
            foreach (var settingCategory in GetMasterContainer().SubSettingsContainers.Values)
            {
                if (_settingTabs.Contains(settingCategory.Category))
                {
                    titles.Add(((CategorySettingsContainer)settingCategory).CategoryTitleString);
                }
            }

            return titles;
        }

        public void GetSettingsContainer(string category, out ICategorySettingsContainer container)
        {
            SettingsProvider.TryGetContainer(category, out container);
        }
        private void SaveSettingsContainer(ICategorySettingsContainer container)
        {
            // The container is first written back into the provider, then saved to disk as a
            // user-type settings file.
            SettingsProvider.TrySetContainer(container, true);
            _settingsSaver.SaveSettings(container, SettingsSavedFileType.User);
        }

        /// <summary>
        /// This is virtual so derived windows can change how a single value is stored; by default
        /// it goes straight to the provider.
        /// </summary>
        protected virtual void SetSettings<U>(string category, string toolMode, U storedValue)
        {
            SettingsProvider.TrySetValueToSettings(category, toolMode, storedValue, true);
        }

        // ReSharper disable once RedundantAssignment
        public void GetSettings<P>(string category, string key, out P value)
        {
            SettingsProvider.TryGetValueFromSettings(category, key, out value);
        }

        #endregion

        #region Private and Protected Fields
        /// <summary>
        /// Each entry is compared by exact Type in SetSettingsValue before dispatching.
        /// </summary>
        private readonly HashSet<Type> SupportedTypes = new HashSet<Type>() 
        { 
            typeof(bool), 
            typeof(string), 
            typeof(int), 
            typeof(float), 
            typeof(Vector3), 
            typeof(Vector2), 
            typeof(Quaternion),
            typeof(TypeUtils.RangeFloat),
            typeof(TypeUtils.RangeInt),
            typeof(Enum),
            typeof(MultiToggle),
            typeof(MultiEnum)
        };
        private SettingsManagerGUIContainer<T> _activeGuiContainer;
        private SettingsGUIActions<T> _guiActions;
        protected IARESSettingsGUIController _GUIElementGUIController;
        /// <summary>
        /// The saver is assigned through serialization and is used by Initialize; it must be set
        /// before Initialize runs.
        /// </summary>
        [SerializeField] private SettingsIOMediator _settingsSaver;

        public ARESConfirmationNotificationContainer ResetButtonNotification;

        public ARESCancelConfirmationNotificationContainer CloseButtonNotification;
        public ARESAcknowledgementNotificationContainer LoadFailedNotification;
        abstract protected List<SettingsManagerGUIContainer<T>> GUIContainers { get; }

        /// <summary>
        /// True means there are changes not yet saved. This class only ever clears it, on open and
        /// after a save.
        /// </summary>
        [SerializeField]
        protected bool _isDirty = false;
        private bool _isSettingsInitialized;
        private List<string> _settingTabs;
        private ICalriNiaUserManagementService _userManagementService;
        protected ICalriNiaNotificationService _notificationService;

        #endregion

    }

}
