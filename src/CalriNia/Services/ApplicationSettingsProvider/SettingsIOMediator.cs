using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Definitions.UserManagementService;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace CalriNia.Services.ApplicationSettingsProvider
{
    /// <summary>
    /// Mediator that controls the application settings loading and saving via GUI mediators and persistence layer.
    /// Loads user specific settings from a user specific folder within the application.
    /// Loads default settings from the application profile asset if user specific settings don't exist.
    /// Checks if the default settings are in saved state and if not, instantiates a new persistence file and saves it.
    /// </summary>
    public class SettingsIOMediator : BaseCalnoDexMediator
    {
        #region Events

        /// <summary>
        /// Triggered if user specific settings are not found at the settings directory save path.
        /// </summary>
        public event Action NoUserSpecificSettingsFound;

        /// <summary>
        /// Triggered if user specific settings are not found for the given container category 
        /// at the settings directory save path.
        /// </summary>
        public event Action<string> NoUserSpecificSettingsForCategoryFound;

        /// <summary>
        /// Triggered if all settings are reset to default values.
        /// </summary>
        public event Action AllSettingsReset;

        /// <summary>
        /// Triggered if all settings are undone to last saved state.
        /// </summary>
        public event Action AllSettingsUndo;

        /// <summary>
        /// Triggered if all settings are saved from the IO Mediator.
        /// </summary>
        public event Action AllSettingsSaved;

        /// <summary>
        /// Triggered if a settings container is saved.
        /// </summary>
        public event Action<ICategorySettingsContainer, SettingsSavedFileType> SettingsCategorySavedForUserType;

        /// <summary>
        /// Triggered if the IO Mediator has finished loading all settings.
        /// </summary>
        public event Action AllSettingsLoaded;

        /// <summary>
        /// Triggered if the IO Mediator has finished loading a certain settings container category.
        /// Also sends a bool to denote if loading was successful or not.
        /// </summary>
        public event Action<string, bool> SettingsCategoryLoaded;

        /// <summary>
        /// Event triggered once the user directories are successfully initialized.
        /// </summary>
        private event Action _userDirectoriesInitialized;
        #endregion

        #region Variables
        /// <summary>
        /// Base filename endings of the selected settings provider settings files.
        /// </summary>
        [Tooltip("Base suffix of setting files.")]
        public string BaseSettingFileName = "Settings.data";

        /// <summary>
        /// Subfolder name for default files under the user management root.
        /// </summary>
        public string DefaultSettingsFolder = "SettingsDefault";

        /// <summary>
        /// Subfolder name for user files under the user's own folder.
        /// </summary>
        public string UserSettingsFolder = "SettingsUser";

        /// <summary>
        /// If true, throws the NoUserSpecificSettingsFound notification even if the user has not "log in".
        /// Default false.
        /// This basically throws the notification after user creation or user logout.
        /// If set true beforehand, the notification for not finding user specific settings is thrown
        /// during startup even without a specific user "logged in".
        /// </summary>
        public bool CanThrowSettingsNotFoundNotification { get; set; }

        /// <summary>
        /// Holds a NoUserSpecificSettingsFound notification back until the next full load, while
        /// CanThrowSettingsNotFoundNotification is false.
        /// </summary>
        private bool _throwSettingsNotFoundNotificationOnNextOccasion;

        private string _currentUserName;
        private string _userDirectoryPath;
        private string _defaultDirectoryPath;
        private string CustomSubPath;

        /// <summary>
        /// The last save or reset asked for; the next one starts when it is done, so a reset reads the
        /// default files only after the saves asked before it (e.g. the VR page's) have written them.
        /// </summary>
        private Task _fileOperation = Task.CompletedTask;
        
        /// <summary>
        /// The selected settings provider instantiated from the curren application profile.
        /// </summary>
        private ICalnoDexSettingsProvider _settingsProvider;

        /// <summary>
        /// The loaded IO Mediator instance of user management service.
        /// </summary>
        private ICalriNiaUserManagementService _userManagementService;

        /// <summary>
        /// All settings containers mapped by their unique category.
        /// </summary>
        private Dictionary<string, ICategorySettingsContainer> _settingsContainersByCategory =
            new Dictionary<string, ICategorySettingsContainer>();

        /// <summary>
        /// Helper bool to validate if all prerequisite services have been loaded
        /// and validated before initializing the mediator.
        /// </summary>
        private bool _prerequisitesForSettingsReady;

        /// <summary>
        /// Triggered once the startup sequence is completed and all settings are loaded.
        /// </summary>
        public event Action InitializationFinished;

        /// <summary>
        /// Get if initialization states are finished. True if yes, false if not.
        /// </summary>
        public bool IsInitializationFinished { get; private set; }

        #endregion

        #region Properties

        /// <summary>
        /// Parameterless getter for settings provider instance.
        /// </summary>
        private ICalnoDexSettingsProvider SettingsProvider { get => GetSettingsProvider(); }

        #endregion

        #region Public Methods

        protected override void OnAllServicesRegistered(
            CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            // GetServices must run before the subscription below, which dereferences
            // _settingsProvider.
            base.OnAllServicesRegistered(eventArgs);
            GetServices();

            // Container readiness arrives through this provider event, not through a registry
            // callback. It is removed again once all prerequisites are met.
            _settingsProvider.SettingsContainersInitialized += OnSettingsContainersInitialized;

            RegisterToServiceSelfInitialization<ICalnoDexSettingsProvider>(args =>
            {
                OnServiceInitializationCallbacks(args, "Self Initialization Callback");
            });

            RegisterToServiceInitializationCompleted<ICalriNiaUserManagementService>(args =>
            {
                OnServiceInitializationCallbacks(args, "User Management Service Initialization Callback");
            });
        }

        private void OnSettingsContainersInitialized()
        {
            OnServiceInitializationCallbacks(null, "Container Initialization Callback");
        }

        private void OnServiceInitializationCallbacks(
            CalnoDex.ServiceRegistryEventArgs eventArgs, string logStep = null)
        {
            bool isSelf = _settingsProvider.IsSelfInitialized;
            bool isContainer = _settingsProvider.AreSettingsContainersInitialized;
            bool isUserManagement = _userManagementService.IsInitialized;

            // Each of the three callbacks re-reads all readiness flags, so whichever service
            // becomes ready last starts initialization. Earlier callbacks that see a flag still
            // false do nothing.
            if (isSelf && isContainer && isUserManagement)
            {
                // The check is moved onto the main thread queue so the ready flag and
                // initialization run there, not on the thread that raised the callback.
                CalnoDex.EnqueueActionToMainThreadQueue(() =>
                {
                    CheckPrerequisitesForSettingsInitialization(
                        logStep, isSelf, isContainer, isUserManagement);
                });
            }
        }


        private void CheckPrerequisitesForSettingsInitialization(string logStep, bool self, bool container, bool userManagement)
        {
            var sb = new StringBuilder();

            logStep = !string.IsNullOrEmpty(logStep) ? logStep : "Not defined";

            sb.AppendLine("Step: " + logStep);
            sb.AppendLine($"Self Initialized: {self}");
            sb.AppendLine($"Container Initialized: {container}");
            sb.AppendLine($"User Management Initialized: {userManagement}");

            // Only the first queued call that reaches here with all three services ready runs
            // initialization. Every later callback returns at the guard below, because each ready
            // callback queues another call.
            if (self && container && userManagement)
            {
                // Dont check prerequisites again
                if (_prerequisitesForSettingsReady)
                    return;

                _prerequisitesForSettingsReady = true;

                // After initialization starts, further container-initialized events no longer
                // trigger readiness checks.
                _settingsProvider.SettingsContainersInitialized -= OnSettingsContainersInitialized;
                InitializeSelf();
            }
        }

        /// <summary>
        /// Initializes loading of settings of the category's own settings container and its subcontainers.
        /// </summary>
        public void LoadCategorySettings(string containerCategory)
        {
            // Fire-and-forget. The caller gets no task, so exceptions are not observed, and
            // completion is reported only through the events.
            Task.Run(async () => { await LoadCategorySettingsAsync(containerCategory); });
        }

        /// <summary>
        /// Initializes the process of saving all settings to file asynchronously.
        /// </summary>
        public void SaveAllSettings(string guiMediator)
        {
            Task.Run(async () => { await SaveAllSettingsAsync(guiMediator); });
        }

        /// <summary>
        /// Initializes the process of saving settings of a certain settings container category to file asynchronously.
        /// </summary>
        public void SaveSettings(ICategorySettingsContainer container, SettingsSavedFileType type)
        {
            _fileOperation = _fileOperation.ContinueWith(_ => SaveSettingsAsync(container, type), TaskScheduler.Default).Unwrap();
        }

        /// <summary>
        /// Initializes the process of resetting all settings to default asynchronously.
        /// </summary>
        public void ResetAllSettings(string guiMediator)
        {
            _fileOperation = _fileOperation.ContinueWith(_ => ResetAllSettingsAsync(guiMediator), TaskScheduler.Default).Unwrap();
        }

        /// <summary>
        /// Initializes the process of undoing all settings to saved values asynchronously.
        /// </summary>
        public void UndoAllSettings(string guiMediator)
        {
            Task.Run(async () => { await UndoAllSettingsAsync(guiMediator); });
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Initializes self after at the start of application after all services have been registered.
        /// Checks if settings save directory exists and if not, generates it.
        /// If the user specific setting directory exists, load all available settings.
        /// Otherwise load default settings.
        /// Save default settings after they load, so that they don't have to be regenerated at next application launch.
        /// </summary>
        private void InitializeSelf()
        {
            // InitializeSettings removes itself after its first call. Settings are therefore
            // loaded only for the first user directory resolved, and later NewCurrentUser changes
            // update the stored paths only.
            _userDirectoriesInitialized += InitializeSettings;
            _userManagementService.NewCurrentUser += GetCurrentUserDirectory;

            var user = _userManagementService.GetCurrentUser();
            if (user != null)
            {
                GetCurrentUserDirectory(user);
            }
            else
            {
                Debug.Log($"Current User not found, can't load user specific settings");
            }
        }

        /// <summary>
        /// Get user management service and API provider layer.
        /// </summary>
        private void GetServices()
        {
            GetSettingsProvider();
            GetUserManagementService();
        }

        private void GetUserManagementService()
        {
            _userManagementService = CalnoDex.GetService<ICalriNiaUserManagementService>();
        }

        /// <summary>
        /// Returns and, if needed, loads the settings provider instance.
        /// </summary>
        /// <returns>Selected settings provider instance.</returns>
        private ICalnoDexSettingsProvider GetSettingsProvider()
        {
            // The provider is cached after the first non-null lookup. A null result is looked up
            // again on the next call.
            if (_settingsProvider == null)
            {
                _settingsProvider = CalnoDex.ApplicationSettingsProvider;
            }

            return _settingsProvider;
        }

        private void GetCurrentUserDirectory(ICalriNiaUserAccount user = null)
        {
            // With no user passed, for example when called without an argument, the service's
            // current user is used.
            if (user == null)
                user = _userManagementService.GetCurrentUser();

            // Stored in a field because the background directory task combines it into the path
            // later.
            _currentUserName = user.Credentials.UserName;

            var userManagementPath = _userManagementService.UserDirectoryPath;
            // The user management service may not know its directory yet. In that case
            // initialization resumes when OnUserDirectoryFound fires.
            if (userManagementPath == null)
            {
                _userManagementService.OnUserDirectoryFound += InitializeUserDirectories;
                return;
            }
            InitializeUserDirectories(userManagementPath);
        }

        private void InitializeUserDirectories(string userManagementUserDirectoryPath)
        {
            // Unsubscribing first makes each subscription handle only one directory notification.
            _userManagementService.OnUserDirectoryFound -= InitializeUserDirectories;
            Task.Run(async () => { await InitializeUserDirectoriesAsync(userManagementUserDirectoryPath); });
        }

        private async Task InitializeUserDirectoriesAsync(string userManagementRootPath)
        {
            // The user folder is <root>/<user name> and must already exist. Defaults live beside
            // it at the root, e.g. <root>/SettingsDefault/DisplaySettings.data and
            // <root>/user1/SettingsUser/DisplaySettings.data for category "Display".
            string userDirectoryPath = Path.Combine(userManagementRootPath, _currentUserName);

            var directoryExists = await Task.Run(() => Directory.Exists(userDirectoryPath));
            if (!directoryExists)
            {
                // This throws inside a Task.Run that nobody awaits, so _userDirectoriesInitialized
                // is not raised and no settings are loaded for this user.
                throw new Exception($"{userDirectoryPath} does not exist");
            }
            else
            {
                _userDirectoryPath = userDirectoryPath;
                // The default folder sits at the user management root, not inside the user folder.
                _defaultDirectoryPath = userManagementRootPath;
                CalnoDex.EnqueueActionToMainThreadQueue(() =>
                {
                    _userDirectoriesInitialized?.Invoke();
                });
            }
        }
        
        /// <summary>
        /// Initializes all settings values and saves them with the persistance logic layer.
        /// </summary>
        private void InitializeSettings()
        {
            _userDirectoriesInitialized -= InitializeSettings;
            Task.Run(async () => { await InitializeSettingsAsync(); });
        }

        private async Task InitializeSettingsAsync()
        {
            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();

            // Defaults are written to disk only when at least one default file is missing, and
            // then every category is rewritten.
            var defaultSettingsFilesExist = await SettingsSaveFilesExistAsync(SettingsSavedFileType.Default);
            if (!defaultSettingsFilesExist)
                await CreateDefaultSettingsAsync();

            await LoadAllSettingsAsync();

            // Set before the main-thread event is queued, so handlers of InitializationFinished
            // already see true.
            IsInitializationFinished = true;

            CalnoDex.EnqueueActionToMainThreadQueue(() =>
            {
                InitializationFinished?.Invoke();
            });

            // Unity overridden provider setting saving has been finished
            _settingsProvider.FinishSettingsSetup();

            sw.Stop();
        }


        private async Task<DirectoryInfo> GetSettingsDirectoryAsync(SettingsSavedFileType fileType)
        {
            string directory;
            switch (fileType)
            {
                case SettingsSavedFileType.User:
                    directory = _userDirectoryPath;
                    CustomSubPath = UserSettingsFolder;
                    break;
                case SettingsSavedFileType.Default:
                // Any file type other than UserSpecific resolves to the shared default folder.
                default:
                    directory = _defaultDirectoryPath;
                    CustomSubPath = DefaultSettingsFolder;
                    break;
            }

            var settingsDirectoryPath = Path.Combine(directory, CustomSubPath);
            // CreateDirectory also returns the folder when it already exists. Any existence check
            // or load made through this method therefore creates the folder as a side effect.
            return await Task.Run(() => Directory.CreateDirectory(settingsDirectoryPath));
        }

        private async Task LoadAllSettingsAsync()
        {
            if (_throwSettingsNotFoundNotificationOnNextOccasion)
            {
                _throwSettingsNotFoundNotificationOnNextOccasion = false;
                CalnoDex.EnqueueActionToMainThreadQueue(() =>
                {
                    NoUserSpecificSettingsFound?.Invoke();
                });
            }

            bool userSpecificSettingFilesExist = await SettingsSaveFilesExistAsync(SettingsSavedFileType.User);

            // If even one category file is missing from the user folder, every category is
            // reloaded from defaults and all user files are overwritten. A single missing file
            // resets the whole user state.
            if (userSpecificSettingFilesExist == false)
            {
                // User specific settings cannot be loaded, load defaults and save all
                if (CanThrowSettingsNotFoundNotification == false)
                {
                    // With the notification disabled, it is only remembered here and raised at the
                    // start of the next full load, where the flag is checked and cleared.
                    _throwSettingsNotFoundNotificationOnNextOccasion = true;
                }
                else
                {
                    CalnoDex.EnqueueActionToMainThreadQueue(() =>
                    {
                        NoUserSpecificSettingsFound?.Invoke();
                    });
                }

                await LoadAllSettingsOnInitialization(SettingsSavedFileType.Default);
                // Writing the defaults into the user folder lets the next start take the
                // user-specific branch.
                await SaveAllSettingsOnInitialization();
            }
            else
            {
                // User specific settings now available, load and override defaults
                await LoadAllSettingsOnInitialization(SettingsSavedFileType.User);
            }

            CalnoDex.EnqueueActionToMainThreadQueue(() =>
            {
                AllSettingsLoaded?.Invoke();
            });
        }

        private async Task LoadCategorySettingsAsync(string containerCategory)
        {
            ICategorySettingsContainer setting;

            // Per-category fallback: a missing user file is filled from the default file and saved
            // into the user folder before it is applied.
            if (await SettingsSaveFileExistsAsync(containerCategory, SettingsSavedFileType.User) == false)
            {
                CalnoDex.EnqueueActionToMainThreadQueue(() =>
                {
                    NoUserSpecificSettingsForCategoryFound?.Invoke(containerCategory);
                });

                // Loaded from defaults and written to the user folder before TrySetContainer runs
                // below, so the saved file matches what gets applied.
                setting = await LoadCategorySettingsAsync(containerCategory, SettingsSavedFileType.Default);
                await SaveSettingsAsync(setting, SettingsSavedFileType.User);
            }
            else
            {
                setting = await LoadCategorySettingsAsync(containerCategory, SettingsSavedFileType.User);
            }

            if (SettingsProvider.TrySetContainer(setting, false) == false)
            {
                Debug.LogError("Loading settings failed: " + containerCategory);
                CalnoDex.EnqueueActionToMainThreadQueue(() =>
                {
                    SettingsCategoryLoaded?.Invoke(containerCategory, false);
                });
                return;
            }

            CalnoDex.EnqueueActionToMainThreadQueue(() =>
            {
                SettingsCategoryLoaded?.Invoke(containerCategory, true);
            });
        }

        /// <summary>
        /// Loads all persistence file stored settings after they have been saved on initialization.
        /// </summary>
        /// <returns>A task to asynchronously process data operation.</returns>
        private async Task LoadAllSettingsOnInitialization(SettingsSavedFileType type)
        {
            // Covers the sub containers of every master container, unlike the guiMediator
            // overload, which covers only one master.
            var masterContainers = SettingsProvider.GetAllMasterContainers();
            var loadSettingsQueue = new Queue<ICategorySettingsContainer>();

            // Every file is read before any container is applied. An exception while reading
            // therefore leaves all containers unchanged, and the exception is only logged.
            try
            {
                foreach (var container in masterContainers.SelectMany(master => master.SubSettingsContainers.Values))
                {
                    // Files are read one after another, and a container is queued only once its
                    // file is read.
                    var setting = await LoadCategorySettingsAsync(container.Category, type);
                    loadSettingsQueue.Enqueue(setting);
                }

                while (loadSettingsQueue.Count > 0)
                {
                    var setting = loadSettingsQueue.Dequeue();

                    // A container the provider rejects is logged and skipped, and the remaining
                    // containers are still applied.
                    if (SettingsProvider.TrySetContainer(setting, false) == false)
                        Debug.LogError($" Initialising settings failed: {setting.Category}");
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Loads all persistence file stored settings after they have been saved on initialization.
        /// </summary>
        /// <returns>A task to asynchronously process data operation.</returns>
        private async Task LoadAllSettingsAsync(SettingsSavedFileType type, string guiMediator)
        {
            // "HandMenu" selects the master container at index 1 and any other value selects index
            // 0. The provider must return at least two master containers for the HandMenu path.
            IMasterSettingsContainer masterContainer = guiMediator == "HandMenu" ? 
                SettingsProvider.GetAllMasterContainers()[1] : SettingsProvider.GetAllMasterContainers()[0];

            var loadSettingsQueue = new Queue<ICategorySettingsContainer>();

            foreach (var container in masterContainer.SubSettingsContainers.Values)
            {
                var setting = await LoadCategorySettingsAsync(container.Category, type);
                loadSettingsQueue.Enqueue(setting);
            }

            while (loadSettingsQueue.Count > 0)
            {
                var setting = loadSettingsQueue.Dequeue();
                if (SettingsProvider.TrySetContainer(setting, false) == false)
                    Debug.LogError($"Loading settings failed: {setting.Category}");
            }
        }

        /// <summary>
        /// Loads a certain settings container module's file stored settings at initialization.
        /// </summary>
        /// <param name="containerCategory">Settings provider defined category string denomination.</param>
        /// <param name="type">The persistence save type the setting is loaded from.</param>
        /// <returns>A task to asynchronously process data operation.</returns>
        private async Task<ICategorySettingsContainer> LoadCategorySettingsAsync(string containerCategory, SettingsSavedFileType type)
        {
            ICategorySettingsContainer setting;

            if (SettingsProvider.TryGetContainer(containerCategory, out setting))
            {
                var settingsDirectory = await GetSettingsDirectoryAsync(type);
                var path = Path.Combine(settingsDirectory.FullName, setting.Category + BaseSettingFileName);

                await Task.Run(async () =>
                {
                    // File.OpenText throws if the file is missing. Callers check existence first,
                    // or rely on defaults having been created at startup.
                    using (var sr = File.OpenText(path))
                    {
                        var content = await sr.ReadToEndAsync();

                        // The deserializer may return a different instance than the one passed in,
                        // so the returned container is what callers must apply.
                        setting = SettingsSerializer.DeserializeSettings(setting, content);
                    }
                });
            }
            else
            {
                Debug.LogError("Could not load container from file, container is not set in settings provider profile.",
                               this);
            }

            return setting;
        }

        /// <summary>
        /// Creates default settings and saves them via the persistence layer.
        /// </summary>
        private async Task CreateDefaultSettingsAsync()
        {
            var master = SettingsProvider.GetAllMasterContainers();
            var directory = await GetSettingsDirectoryAsync(SettingsSavedFileType.Default);

            foreach (var container in master.SelectMany(container => container.SubSettingsContainers.Values))
            {
                await SaveSettingsAsync(container, directory);
            }
        }

        /// <summary>
        /// Saves a certain settings container module based on provided module parameter.
        /// </summary>
        /// <param name="container">The settings container module.</param>
        /// <param name="type">The persistence save type the setting is saved to.</param>
        /// <returns></returns>
        private async Task SaveSettingsAsync(ICategorySettingsContainer container, SettingsSavedFileType type)
        {
            var directory = await GetSettingsDirectoryAsync(type);
            await SaveSettingsAsync(container, directory);

            CalnoDex.EnqueueActionToMainThreadQueue(() =>
            {
                SettingsCategorySavedForUserType?.Invoke(container, type);
            });
        }

        /// <summary>
        /// Serializes and saves a settings module to a file of the given filetype.
        /// </summary>
        /// <param name="container">The settings container to save.</param>
        /// <param name="directory">The directory to save the file to.</param>
        /// <returns>A task to asynchronously process the data operation.</returns>
        private async Task SaveSettingsAsync(ICategorySettingsContainer container,
                                             DirectoryInfo directory)
        {
            // Save to file
            container.IsDirty = false;
            var content = SettingsSerializer.SerializeSettings(container);

            var fileName = container.Category + BaseSettingFileName;
            var path = Path.Combine(directory.FullName, fileName);

            // Write content to file blocking with Task.Run
            await Task.Run(async () =>
            {
                try
                {
                    // FileMode.Create replaces any existing file, so a shorter payload leaves no
                    // trailing bytes from the old content.
                    await using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                    {
                        await using (var writer = new StreamWriter(stream))
                        {
                            await writer.WriteAsync(content);
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning(e);
                }
            });
        }

        /// <summary>
        /// Confirms that all settings save files exist for each settings module.
        /// </summary>
        /// <param name="type">The persistence save type whose directory is checked.</param>
        /// <returns>A task to asynchronously process data operation.</returns>
        private async Task<bool> SettingsSaveFilesExistAsync(SettingsSavedFileType type)
        {
            var master = SettingsProvider.GetAllMasterContainers();
            var directory = await GetSettingsDirectoryAsync(type);

            // Stops at the first missing file. With no sub containers at all the result is true.
            foreach (var container in master.SelectMany(container => container.SubSettingsContainers.Values))
            {
                var path = Path.Combine(directory.FullName, container.Category + BaseSettingFileName);
                if (await Task.Run(() => File.Exists(path)) == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks if saved settings file exists based of container category definition and save directory path.
        /// </summary>
        /// <param name="settingsCategory">The category string denomenator of settings container.</param>
        /// <param name="type">The persistence save type whose directory is checked.</param>
        /// <returns>A task to asynchronously process data operation.</returns>
        private async Task<bool> SettingsSaveFileExistsAsync(string settingsCategory, SettingsSavedFileType type)
        {
            var directory = await GetSettingsDirectoryAsync(type);
            var path = Path.Combine(directory.FullName, settingsCategory + BaseSettingFileName);

            return await Task.Run(() => File.Exists(path));
        }

        /// <summary>
        /// Saves all settings after initial loading has been done.
        /// </summary>
        /// <returns>A task to asynchronously process data operation.</returns>
        private async Task SaveAllSettingsOnInitialization()
        {
            var allMasterContainers = SettingsProvider.GetAllMasterContainers();
            var directory = await GetSettingsDirectoryAsync(SettingsSavedFileType.User);

            // Iterates key/value pairs, so the container is taken from Value.
            foreach (var container in allMasterContainers.SelectMany(master => master.SubSettingsContainers))
            {
                await SaveSettingsAsync(container.Value, directory);
            }

            CalnoDex.EnqueueActionToMainThreadQueue(() =>
            {
                AllSettingsSaved?.Invoke();
            });
        }

        /// <summary>
        /// Saves all settings of the selected master container in the user save directory.
        /// </summary>
        /// <returns></returns>
        private async Task SaveAllSettingsAsync(string guiMediator)
        {
            IMasterSettingsContainer masterContainer = guiMediator == "HandMenu" ?
                SettingsProvider.GetAllMasterContainers()[1] : SettingsProvider.GetAllMasterContainers()[0];

            var directory = await GetSettingsDirectoryAsync(SettingsSavedFileType.User);

            foreach (var container in masterContainer.SubSettingsContainers)
            {
                await SaveSettingsAsync(container.Value, directory);
            }

            CalnoDex.EnqueueActionToMainThreadQueue(() =>
            {
                AllSettingsSaved?.Invoke();
            });
        }

        /// <summary>
        /// Reverts settings files to default file save state.
        /// </summary>
        /// <returns>A task to asynchronously process data operation.</returns>
        private async Task ResetAllSettingsAsync(string guiMediator)
        {
            // Reset applies the default files and then writes them over the user files of the
            // selected master container only.
            await LoadAllSettingsAsync(SettingsSavedFileType.Default, guiMediator);
            await SaveAllSettingsAsync(guiMediator);

            CalnoDex.EnqueueActionToMainThreadQueue(() =>
            {
                AllSettingsReset?.Invoke();
            });
        }

        /// <summary>
        /// Reverts all settings to saved state.
        /// </summary>
        /// <returns>A task to asynchronously process data operation.</returns>
        private async Task UndoAllSettingsAsync(string guiMediator)
        {
            // Undo reapplies the user files on disk, discarding unsaved in-memory changes, and
            // writes the same values back.
            await LoadAllSettingsAsync(SettingsSavedFileType.User, guiMediator);
            await SaveAllSettingsAsync(guiMediator);

            CalnoDex.EnqueueActionToMainThreadQueue(() =>
            {
                AllSettingsUndo?.Invoke();
            });
        }

        #endregion
    }
}
