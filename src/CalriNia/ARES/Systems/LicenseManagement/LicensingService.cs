/*
 * Drives licensing through a Reprise licence manager and keeps a shared LicensingModel current for
 * the rest of the app. Initialize reads the host id and runs ValidateLicenseAsync, which prepares
 * the licence folder, initializes the manager and checks out the space licence. That work runs on
 * the thread pool and switches back to the main thread to report errors and raise
 * SpaceLicenseChanged. Tick polls for a licence file every two seconds and, while a valid licence
 * is held, sends a heartbeat every 35 seconds. Roaming periods are limited using licence end dates
 * kept in the settings provider, and ReleaseLicenseAsync returns a floating or roamed licence.
 */
using System;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.Services.ApplicationSettingsProvider;
using CalriNia.Services.NotificationService;
using CalriNia.Space.Licensing.Reprise;
using UnityEngine;
using UnityEngine.Localization;
using Zenject;

namespace CalriNia.ARES.Systems.LicenseManagement
{
    public class LicensingService : BaseCalnoDexMediator, ITickable
    {
        public const string LICENSE_FILE_EXTENSION          = "lic";
        public const string REPLACED_LICENSE_FILE_EXTENSION = "old_lic";

        /// <summary>
        /// Number of roaming days passed to ActivateRoaming. It starts at 13. SetMaxRoamingTime
        /// lowers it when the stored total licence end comes sooner, GetMaxRoamingTimeFromServer
        /// replaces it with a value read from the server, and otherwise it keeps its current value.
        /// </summary>
        public int MaxRoamingDays = 13;
        
        /// <summary>
        /// Set just before InitializationFinished is raised, once the first ValidateLicenseAsync
        /// run in Initialize has completed, whatever its result.
        /// </summary>
        public bool  IsInitialized;
        
        private CalriNiaNotificationMediator _notificationMediator;
        
        /// <summary>
        /// Messages written to LatestError for known error codes. Each is read with ?., so an
        /// unassigned one writes null rather than text.
        /// </summary>
        [SerializeField] private LocalizedString _noLicenseFileFoundLoca;
        [SerializeField] private LocalizedString _connectionErrorLoca;
        [SerializeField] private LocalizedString _licenseExpiredLoca;
        [SerializeField] private LocalizedString _licenseExpiresBeforeRoamEndLoca;
        [SerializeField] private LocalizedString _failedToReleaseLoca;
        [SerializeField] private LocalizedString _licenseReleasedLoca;
        [SerializeField] private LocalizedString _licenseFileAlreadyInCorrectFolderLoca;

        [Inject] private LicensingModel _licensingModel;
        [Inject] private RlmHostIdProvider _rlmHostIdProvider;
        
        /// <summary>
        /// Time.time stamps of the last heartbeat and the last folder scan, used by Tick to
        /// throttle both checks.
        /// </summary>
        private float _lastServerPingTime;
        private float _lastLicenseFolderCheckTime;
        
        [Inject] private RepriseLicenseManager _licenseManager;
        
        private SettingsIOMediator _settingsIOMediator;
        /// <summary>
        /// Raised on the main thread after a successful checkout or a successful release.
        /// </summary>
        public event Action         SpaceLicenseChanged;
        public event Action         InitializationFinished;
        
        // derived values
        public bool IsVisionLibLicensed() => HasValidSpaceLicense;
        
        // derived values
        public bool IsEvdaRexLicensed() => HasValidSpaceLicense;

        // derived values
        private ICalnoDexSettingsProvider _settingsProvider => CalnoDex.ApplicationSettingsProvider;
        
        public bool IsRoamingAllowed => _licensingModel.IsRoamingAllowed;

        /// <summary>
        /// Guards against a missing model or licence, so it can be read before injection or
        /// checkout without throwing.
        /// </summary>
        public bool HasValidSpaceLicense => _licensingModel != null && 
                                            _licensingModel.SpaceLicense != null &&
                                            _licensingModel.SpaceLicense.IsValid;
        
        public bool IsDemoMode => !HasValidSpaceLicense;
        
        [Inject]
        private void Inject(SettingsIOMediator settingsIOMediator)
        {
            _settingsIOMediator = settingsIOMediator;
            // Roaming permission is copied into the model only when the settings mediator reports
            // that settings are loaded, not here.
            _settingsIOMediator.InitializationFinished += SettingsIOMediator_InitializationFinished;
        }

        /// <summary>
        /// Runs as async void. InitializationFinished follows validation whether or not a licence
        /// was obtained, since ValidateLicenseAsync catches its own exceptions.
        /// </summary>
        public override async void Initialize()
        {
            base.Initialize();

            ResetLicense();
            
            // The handler is attached before ReadHostId so that an id reported during the call is
            // still caught; the handler then detaches itself, so it runs at most once.
            _rlmHostIdProvider.HostIdFound += RlmHostIdProvider_HostIdFound;
            _rlmHostIdProvider.ReadHostId();            
            
            await ValidateLicenseAsync();
            
            OnInitializationFinished();
        }

        private void ResetLicense()
        {
            ResetLastError();
        }

        public void Tick()
        {
            CheckLicenseFolderFiles();
            PingLicenseServer();
        }

        /// <summary>
        /// Throttled to one scan per two seconds of Time.time, so a licence file dropped into the
        /// folder is reflected in HasLicenseFile shortly after.
        /// </summary>
        private void CheckLicenseFolderFiles()
        {
            float time = Time.time;
            if (time < _lastLicenseFolderCheckTime + 2f)
                return;
            
            _lastLicenseFolderCheckTime = time;
            
            bool hasLicFile = HasLicenseFile();
            _licensingModel.HasLicenseFile = hasLicFile;
        }
        
        /// <summary>
        /// Heartbeats are skipped without a valid licence and while a check-out or release is
        /// running, so they never overlap those calls. At most one is sent per 35 seconds.
        /// </summary>
        private void PingLicenseServer()
        {
            if (_licensingModel == null        || 
                !_licensingModel.HasValidSpaceLicense ||
                _licensingModel.IsLicenseUpdating)
                return;
            
            float time = Time.time;
            if (time < _lastServerPingTime + 35f)
                return;
            
            _lastServerPingTime = time;
            SendServerHeartBeat();
        }

        private void SendServerHeartBeat()
        {
            try
            {
                bool isServerAlive = _licensingModel.SpaceLicense.SendServerHeartBeat();
                // The model is written only when the alive flag actually changes, which avoids
                // needless writes.
                if (_licensingModel.IsLicenseServerAlive != isServerAlive)
                    _licensingModel.IsLicenseServerAlive = isServerAlive;
            }
            catch (Exception e)
            {
                // A failing heartbeat is logged and swallowed; IsLicenseServerAlive keeps its last
                // value in that case.
                DebugLogError(e.Message);
            }
        }
        
        private void SettingsIOMediator_InitializationFinished()
        {
            bool isRoamingAllowed = _settingsProvider.GetIsRoamingAllowedSetting();
            _licensingModel.IsRoamingAllowed = isRoamingAllowed;
        }

        /// If you allow roaming to expand the license end date this setting will be saved
        public void UpdateIsRoamingAllowedSetting(bool isAllowed)
        {
            if (CalnoDex.IsDestroying       ||
                _settingsProvider == null               || 
                _settingsIOMediator == null)
                return;

            // Only the stored setting is changed and saved; the model's IsRoamingAllowed is not
            // updated here.
            _settingsProvider.UpdateIsRoamingAllowedSetting(isAllowed);
            _settingsIOMediator.SaveAllSettings(nameof(LicensingService));
        }
        
        private async void RlmHostIdProvider_HostIdFound(string hostId)
        {
            _rlmHostIdProvider.HostIdFound -= RlmHostIdProvider_HostIdFound;
            
            // The model gets the id before the thread switch, so it may be written off the main
            // thread; only the log runs after switching back.
            _licensingModel.HostId = hostId;
            await UniTask.SwitchToMainThread();
            Debug.Log($"[RLM Licensing] Found host-id: {hostId}");
        }

        /// <summary>
        /// Validates RLM Licensing.
        /// </summary>
        public async UniTask ValidateLicenseAsync()
        {
            // Clears any earlier error first, so LatestError afterwards describes only this run.
            // Every exit path below resets IsLicenseUpdating, including the catch.
            ResetLastError();
        
            try
            {
                _licensingModel.IsLicenseUpdating = true;
                
                await InitializeRepriseAsync();
                
                // InitializeRepriseAsync skips manager initialization when no .lic file exists, so
                // that case also ends here and the manager's state is reported.
                if (!_licenseManager.IsInitialized)
                {
                    _licensingModel.IsLicenseUpdating = false;
                    
                    BaseState errorState = _licenseManager.RlmState;
                    await NotifyErrorAsync(errorState);
                    return;
                }

                Debug.Log("[RLM Licensing] Successfully initialized RLM licensing service.");
                Debug.Log("[RLM Licensing] Checking out space license...");

                await CheckoutSpaceLicenseAsync();

                // Set when the first checkout returned an expiring licence. Licences are then read
                // from the server so that SetMaxRoamingTime can take the roaming length from
                // there, and checkout is tried once more.
                if (_licensingModel.IsLicenseExpiring)
                {
                    await ReadAvailableLicensesAsync();
                    await CheckoutSpaceLicenseAsync();
                }
                
                // The decision uses the manager's licence flag, while the reported state comes
                // from the licence stored in the model.
                if (!_licenseManager.HasValidSpaceLicense)
                {
                    Debug.LogWarning("[RLM Licensing] Checking out license failed! No valid license available.");

                    LicenseState state = _licensingModel.SpaceLicense.LicenseState;
                    
                    _licensingModel.IsLicenseUpdating = false;
                    await NotifyErrorAsync(state);
                    
                    return;
                }
                else
                {
                    Debug.Log("[RLM Licensing] Successfully checked out space license.");
                    
                    CheckExtraLicensedItems();

                    _licensingModel.IsLicenseUpdating = false;
                    
                    // Notify systems that depend on license
                    OnSpaceLicenseChanged();
                }
            }
            catch (Exception e)
            {
                _licensingModel.IsLicenseUpdating = false;
                Debug.LogException(e);
            }
        }
        
        /// <summary>
        /// Maps the four known error codes to localized messages. Any other code passes the native
        /// error text through unchanged.
        /// </summary>
        private async UniTask NotifyErrorAsync(BaseState state)
        {
            await UniTask.SwitchToMainThread();

            if (state.Key == RlmErrorCode.NoLicenseFileFound)
            {
                Debug.Log("[RLM Licensing] No license file found.");
                _licensingModel.LatestError = _noLicenseFileFoundLoca?.GetLocalizedString();
            }
            else if (state.Key == RlmErrorCode.ConnectionError)
            {
                Debug.Log("[RLM Licensing] Connection error to licensing server.");
                _licensingModel.LatestError = _connectionErrorLoca?.GetLocalizedString();
            }
            else if (state.Key == RlmErrorCode.LicenseExpired)
            {
                Debug.Log("[RLM Licensing] License expired.");
                _licensingModel.LatestError = _licenseExpiredLoca?.GetLocalizedString();
            }
            else if (state.Key == RlmErrorCode.LicenseExpiresBeforeRoamingPeriodEnds)
            {
                Debug.Log("[RLM Licensing] License expires before roaming period ends.");
                _licensingModel.LatestError = _licenseExpiresBeforeRoamEndLoca?.GetLocalizedString();
            }
            else
            {
                string errorMsg = state.ErrorMessage;
                Debug.Log("[RLM Licensing] Native licensing error: " + errorMsg);
                _licensingModel.LatestError = errorMsg;
            }
        }

        private void CreateLicensingFolder()
        {
            // The licence folder is the parent of the licensing folder's path (its trailing separator dropped). It is
            // handed to the licence manager, and HasLicenseFile reads the manager's path.
            string path = SceneFolderManager.CapitalizeFolderName(Path.GetDirectoryName(SceneFolderManager.LicensingFolderPath));

            _licenseManager.LicenseFolderPath = path;
            Debug.Log($"[RLM Licensing] Local Licensing Folder: {path}");
            
            if (Directory.Exists(path)) 
                return;
            
            Directory.CreateDirectory(path);
        }
        
        /// <summary>
        /// True only if the manager's folder exists and holds a file whose extension is exactly
        /// ".lic". The comparison is ordinal and case-sensitive, so a file ending in ".LIC" is not
        /// counted.
        /// </summary>
        private bool HasLicenseFile()
        {
            if (_licenseManager == null)
                return false;

            string licensingFolderPath = _licenseManager.LicenseFolderPath;
            
            // check if licensing folder exists and contains .lic file
            if (!Directory.Exists(licensingFolderPath))
                return false;

            string[] licensingFiles = Directory.GetFiles(licensingFolderPath);
            if (licensingFiles.Length == 0)
                return false;

            bool hasLicFile = licensingFiles.Any(file => Path.GetExtension(file) == ".lic");
            if (!hasLicFile)
                return false;
            
            return true;
        }
        
        /// <summary>
        /// Returns true only when the file was copied. It refuses files already in the licensing
        /// folder. Because File.Copy does not overwrite, an existing file with the same name
        /// throws; the catch stores the message in LatestError and returns false.
        /// </summary>
        public bool CopyLicenseFileToLicensingFolder(string sourceLicenseFilePath)
        {
            string sourceFileName = Path.GetFileName(sourceLicenseFilePath);
            
            try
            {
                if (IsInLicenseFolder(sourceLicenseFilePath))
                {
                    _licensingModel.LatestError = _licenseFileAlreadyInCorrectFolderLoca?.GetLocalizedString();
                    return false;
                }
                
                // The target is the licensing folder path itself, while CreateLicensingFolder
                // gives the manager the parent of that path.
                string destFilePath = Path.Combine(SceneFolderManager.LicensingFolderPath, sourceFileName);
                File.Copy(sourceLicenseFilePath, destFilePath);

                return true;
            }
            catch (Exception e)
            {
                _licensingModel.LatestError = e.Message;
                Debug.LogError($"Error, when copying the .LIC file! Error message: {e.Message}", this);
                return false;
            }
        }

        /// <summary>
        /// Compares the file's parent directory with the licensing folder path minus its last
        /// character, ignoring case. For example, a file in a folder that differs from that path
        /// only in letter case counts as already in place.
        /// </summary>
        private static bool IsInLicenseFolder(string filePath)
        {
            string fileParentDirectory = new FileInfo(filePath).Directory?.FullName;
            
            var licensingFolder = new DirectoryInfo(SceneFolderManager.LicensingFolderPath[..^1]);

            if (fileParentDirectory != null && fileParentDirectory.Equals(licensingFolder.FullName, StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        }

        private void PrepareFiles(string licFile)
        {
            string newFileName = licFile.Replace($".{LICENSE_FILE_EXTENSION}", $".{REPLACED_LICENSE_FILE_EXTENSION}");
            File.Move(licFile, newFileName);
        }

        /// <summary>
        /// Yield and then SwitchToTaskPool move folder creation, the file scan and manager
        /// initialization off the main thread.
        /// </summary>
        private async UniTask InitializeRepriseAsync()
        {
            // Background thread
            await UniTask.Yield();
            await UniTask.SwitchToTaskPool();

            CreateLicensingFolder();
            
            bool hasLicFile = HasLicenseFile();
            _licensingModel.HasLicenseFile = hasLicFile;
            
            // With no licence file, a NoLicenseFileFound state is put into the model and the
            // manager stays uninitialized.
            if (!hasLicFile)
            {
                var state = new RlmState { Key = RlmErrorCode.NoLicenseFileFound, ErrorMessage = "No license file found" };
                _licensingModel.UpdateRlmState(state);

                return;
            }
            
            _licenseManager.Initialize();
            
            // Main thread
            await UniTask.SwitchToMainThread();
        }

        private async UniTask CheckoutSpaceLicenseAsync()
        {
            // Background thread
            await UniTask.Yield();
            await UniTask.SwitchToTaskPool();
            
            // Cleared for every attempt, so the check below sees only what this attempt read from
            // the server.
            _licensingModel.IsSuccessReadMaxRoamingFromServer = false;
            
            if (IsRoamingAllowed)
            {
                SetMaxRoamingTime();
                // Checkout is abandoned when the licence is expiring and no roaming length could
                // be read from the server.
                if (_licensingModel.IsLicenseExpiring && !_licensingModel.IsSuccessReadMaxRoamingFromServer)
                {
                    DebugLogWarning("[RLM licensing] Failed reading max roaming from server. No chance to checkout.");
                    return;
                }

                _licenseManager.ActivateRoaming(MaxRoamingDays);
            }
            else
            {
                _licenseManager.DeactivateRoaming();
            }
            
            var license = _licenseManager.CheckoutSpaceLicense();
            
            // A valid licence gets its roaming dates adjusted before it is stored in the model. An
            // expiring one only sets the flag and returns, leaving the model's licence unchanged
            // for ValidateLicenseAsync to retry.
            if (license.IsValid)
            {
                UpdateRoamingDependentValues(license);
            }
            else if (license.IsExpiring)
            {
                _licensingModel.IsLicenseExpiring = true;
                return;
            }
            
            _licensingModel.UpdateLicense(license);
            
            // Update Dependencies and UI (Main thread)
            await UniTask.SwitchToMainThread();
        }

        /// <summary>
        /// When the licence is expiring, the length comes from the server. Otherwise it is
        /// shortened to the days left before the stored total licence end.
        /// </summary>
        private void SetMaxRoamingTime()
        {
            if (_licensingModel.IsLicenseExpiring)
            {
                GetMaxRoamingTimeFromServer();
                return;
            }
            
            string licenseTotalExpiresSetting = "";
            licenseTotalExpiresSetting = _settingsProvider.GetLicenseTotalExpiresSettings();
            
            if (string.IsNullOrEmpty(licenseTotalExpiresSetting))
                return;

            LicensingModel.TryParseToDate(licenseTotalExpiresSetting, out DateTime prevLicenseExpires);
            prevLicenseExpires = prevLicenseExpires.Date;
            DateTime todayDate = DateTime.Now.Date;

            // Check if roaming end expired
            if (prevLicenseExpires < todayDate)
            {
                ResetSettings();
                return;
            }

            DateTime roamingEnd = todayDate.AddDays(13);
            roamingEnd = roamingEnd.Date;
            
            // Example: if the stored end is 9 days from today, then today plus 13 lies past it, so
            // MaxRoamingDays becomes 9. If the stored end is 20 days away, the value is left as it
            // is.
            if (roamingEnd <= prevLicenseExpires)
                return;
            
            TimeSpan maxRoamingDays = prevLicenseExpires - todayDate;
            MaxRoamingDays = maxRoamingDays.Days;
        }

        /// <summary>
        /// Uses the first product read from the server and subtracts one day. An expiry of 30 days
        /// gives MaxRoamingDays 29. With no products, the success flag stays false and
        /// CheckoutSpaceLicenseAsync gives up.
        /// </summary>
        private void GetMaxRoamingTimeFromServer()
        {
            DebugLog($"[RLM Licensing] Try reading licenses from server for max roaming time ...");

            if (!_licensingModel.HasLicensesOnServer)
            {
                DebugLogWarning($"[RLM Licensing] No licenses from server available. Failed setting max roaming.");
                return;
            }
            
            LicensedProduct program = _licensingModel.LicensesOnServer.FirstOrDefault();
            if (program == null)
                return;

            MaxRoamingDays = program.ExpiresDays - 1;
            _licensingModel.IsSuccessReadMaxRoamingFromServer = true;
            DebugLog($"[RLM Licensing] Setting Max Roaming Days to {MaxRoamingDays}");
        }
        
        /// <summary>
        /// Only roaming licences are changed. On the first roaming checkout, the server's total end
        /// date and server name are saved. On later checkouts, the date the manager reports is
        /// shown as the local end, and the total end and a missing server name are restored from
        /// settings.
        /// </summary>
        private void UpdateRoamingDependentValues(SpaceLicense license)
        {
            if (!license.IsRoamingLicense)
                return;

            if (_licensingModel.IsFirstRoamingCheckout)
            {
                _settingsProvider.UpdateLicenseTotalExpiresSettings(license.ExpirationDateTotal);
                _settingsProvider.UpdateLicenseServerNameSettings(license.ServerName);
                _settingsIOMediator.SaveAllSettings(nameof(LicensingService));

                // Calculate local license end date
                CalculateLocalExpirationDate(license);
            }
            else
            {
                string licenseTotalExpiresSetting = license.ExpirationDateTotal;
                license.ExpirationDateLocal = licenseTotalExpiresSetting;
                
                string expirationDateTotal = "";
                
                expirationDateTotal = _settingsProvider.GetLicenseTotalExpiresSettings();
                
                license.ExpirationDateTotal = expirationDateTotal;

                if (string.IsNullOrEmpty(license.ServerName))
                {
                    string serverName = _settingsProvider.GetLicenseServerNameSettings();
                    license.ServerName = serverName;
                }
            }
        }
        
        /// <summary>
        /// The local end is today plus 13 days unless that passes the total end; then it is the
        /// total end plus one day. Example: with a total end 5 days away, the local end becomes 6
        /// days from today.
        /// </summary>
        private void CalculateLocalExpirationDate(SpaceLicense license)
        {
            LicensingModel.TryParseToDate(license.ExpirationDateTotal, out DateTime totalExpirationDate);

            DateTime todayDate = DateTime.Now.Date;
            DateTime localEndMax = todayDate.AddDays(13);
            string expirationDateLocalStr = localEndMax.ToString(SpaceLicense.DateDisplayFormat);

            if (localEndMax.Date > totalExpirationDate)
            {
                totalExpirationDate = totalExpirationDate.AddDays(1);
                expirationDateLocalStr = totalExpirationDate.ToString(SpaceLicense.DateDisplayFormat);
            }

            license.ExpirationDateLocal = expirationDateLocalStr;
        }

        /// <summary>
        /// Releases the space license (floating or roaming)
        /// </summary>
        public async UniTask ReleaseLicenseAsync()
        {
            // Marked as updating at once so heartbeats pause; each early return clears the flag
            // again.
            _licensingModel.IsLicenseUpdating = true;

            if (!HasValidSpaceLicense)
            {
                _licensingModel.IsLicenseUpdating = false;
                return;
            }
            
            bool hasLicFile = HasLicenseFile();
            _licensingModel.HasLicenseFile = hasLicFile;
            
            if (!hasLicFile)
            {
                _licensingModel.IsLicenseUpdating = false;
                DebugLogWarning("[RLM Licensing] Trying to release space license. No license file found.");
                return;
            }
            
            // The licence is captured on the main thread before moving to the pool, and its type
            // chooses roamed or floating release.
            SpaceLicense license = _licensingModel.SpaceLicense;
            
            // Background thread
            await UniTask.Yield();
            await UniTask.SwitchToTaskPool();

            ReleaseResult releaseResult;
            
            if (license.IsRoamingLicense)
            {
                releaseResult = _licenseManager.ReleaseRoamedLicense();
            }
            else
            {
                releaseResult = _licenseManager.ReleaseFloatingLicense();
            }
            
            // Main thread
            await UniTask.SwitchToMainThread();
            _licensingModel.IsLicenseUpdating = false;

            if (!releaseResult.IsReleased)
            {
                await NotifyReleasingFailedAsync(releaseResult);
                return;
            }
            
            // The stored total end and server name are cleared only after a successful release, so
            // the next roaming checkout counts as a first one again.
            ResetSettings();
            
            await NotifyUserAfterReleaseAsync(releaseResult);
            
            OnSpaceLicenseChanged();
        }

        /// <summary>
        /// Empties the saved total licence end and server name and writes all settings. It is used
        /// when a stored roaming end has passed and after a release.
        /// </summary>
        private void ResetSettings()
        {
            _settingsProvider.UpdateLicenseTotalExpiresSettings("");
            _settingsProvider.UpdateLicenseServerNameSettings("");
            _settingsIOMediator.SaveAllSettings(nameof(LicensingService));
        }

        private static System.Collections.Generic.List<string> RetrieveAllLicFiles(string folderPath)
        {
            return Directory.EnumerateFiles(folderPath)
                            .Where(file => LICENSE_FILE_EXTENSION == Path.GetExtension(file).Replace(".", ""))
                            .ToList();
        }
       
        /// <summary>
        /// Only ServerNotReachable also marks the server as not alive. When FailedState is null,
        /// nothing changes and LatestError keeps its earlier value.
        /// </summary>
        private async UniTask NotifyReleasingFailedAsync(ReleaseResult releaseResult)
        {
            await UniTask.SwitchToMainThread();
            
            if (releaseResult.FailedState != null)
            {
                var state = releaseResult.FailedState;
                switch (state.Key)
                {
                    case RlmErrorCode.ServerNotReachable:
                        _licensingModel.IsLicenseServerAlive = false;
                        Debug.Log("[RLM Licensing] Connection error. Server is not reachable");
                        _licensingModel.LatestError = _failedToReleaseLoca?.GetLocalizedString();
                        break;

                    case RlmErrorCode.ConnectionError:
                        Debug.Log("[RLM Licensing] Connection error. Failed releasing license.");
                        _licensingModel.LatestError = _failedToReleaseLoca?.GetLocalizedString();
                        break;

                    default:
                        _licensingModel.LatestError = state.ErrorMessage;
                        break;
                }
            }
        }

        private async UniTask NotifyUserAfterReleaseAsync(ReleaseResult releaseResult)
        {
            if (releaseResult.IsReleased)
            {
                Debug.Log("[RLM Licensing] License release successfully.");
                _licensingModel.LatestSuccessMessage = _licenseReleasedLoca?.GetLocalizedString();
            }
            else
            {
                LicenseState errorState = releaseResult.FailedState;
                await NotifyErrorAsync(errorState);
            }
        }
        
        private void CheckExtraLicensedItems()
        {
            
        }

        private void OnInitializationFinished()
        {
            IsInitialized = true;
            InitializationFinished?.Invoke();
        }
        
        private void OnSpaceLicenseChanged()
        {
            SpaceLicenseChanged?.Invoke();
        }

        /// <summary>
        /// Sets an empty string, not null; the guard allows a call before the model is injected.
        /// </summary>
        private void ResetLastError()
        {
            if (_licensingModel == null)
                return;
            
            _licensingModel.LatestError = "";
        }

        /// <summary>
        /// The handle is closed only if the manager got past initialization, which is not the case
        /// when no licence file was present.
        /// </summary>
        private void OnApplicationQuit()
        {
            if (_licenseManager != null && _licenseManager.IsInitialized)
            {
                DebugLog("[RLM Licensing] Closing Handle");
                _licenseManager.CloseLicenseHandle();
            }
        }

        /// <summary>
        /// Fills the manager's list of server licences on the thread pool, then logs on the main
        /// thread whether any were found.
        /// </summary>
        private async UniTask ReadAvailableLicensesAsync()
        {
            Debug.Log($"[RLM Licensing] Searching for licenses on licensing server ...");
            
            // Background thread
            await UniTask.Yield();
            await UniTask.SwitchToTaskPool();

            _licenseManager.ReadAvailableLicensesFromServer();
            
            // Main thread
            await UniTask.SwitchToMainThread();
            
            DebugLogWarning($"[RLM Licensing] Finished license search.");

            if (!_licenseManager.HasLicensesOnServer)
                DebugLogWarning($"[RLM Licensing]No licenses available on server !");
        }

        #region Debug

        public void DebugLog(string msg)
        {
            CalnoDex.DebugLog(msg);
        }

        public void DebugLogWarning(string msg)
        {
            CalnoDex.DebugLogWarning(msg);
        }

        public void DebugLogError(string msg)
        {
            CalnoDex.DebugLogError(msg);
        }

        #endregion
    }
}
