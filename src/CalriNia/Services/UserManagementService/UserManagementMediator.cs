/*
 * Manages user accounts stored as encrypted files in per-user folders under Unity's persistent
 * data path, and drives logins through the registered user management service. After all services
 * register, it waits for that service to self-initialize, then on the thread pool creates the
 * storage folders, ensures a guest profile exists and logs in the system user or the guest.
 * Accounts are serialized, encrypted through their credentials and written to one data file per
 * user folder; loading reverses this, and a failed decryption counts as a wrong password. Logins
 * are event-driven: TryLoginUserAsync stages a candidate and subscribes handlers, and the
 * service's login request and result events later consume and release them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.UserManagementService;
using CalriNia.Services.FileIOService;
using UnityEngine;

namespace CalriNia.Services.UserManagementService
{
    /// <summary>
    /// Keeps the staged login candidate, the previous user and the login delegate between an
    /// attempt and the service's later events, so only one login at a time can be tracked.
    /// </summary>
    public class UserManagementMediator : BaseCalnoDexMediator
    {
        /// <summary>
        /// Looked up once in GetServices; every other member assumes it is set before use.
        /// </summary>
        private ICalriNiaUserManagementService _userManagementService;
        /// <summary>
        /// Supplies the encrypt and decrypt functions that account credentials apply to the
        /// serialized account bytes.
        /// </summary>
        private SettingsEncryption _encryption;

        /// <summary>
        /// Profile taken from the service configuration; it gives the data, avatar and icon file
        /// names and the account type used when deserializing.
        /// </summary>
        private CalriNiaUserManagementServiceConfiguration _serviceConfiguration;
        /// <summary>
        /// Account loaded in TryLoginUserAsync and handed to the service's login callback in
        /// LoginUserAsync, which then clears it.
        /// </summary>
        private ICalriNiaUserAccount _loginCandidate;
        /// <summary>
        /// User who was current before a login attempt; HandOverUser detaches SendCredentials from
        /// it once the new login succeeds.
        /// </summary>
        private ICalriNiaUserAccount _previousUser;
        /// <summary>
        /// Filled with the service's OnLoginResult during a login attempt and emptied in
        /// LoginUserAsync; invoking it returns the last handler's result.
        /// </summary>
        private Func<bool, bool> _loginResult;

        private const string GUEST_USERNAME = "Guest";
        /// <summary>
        /// Used as the password for the guest and for system user accounts; at 8 characters it is
        /// left unchanged by NormalizePassword.
        /// </summary>
        private const string GUEST_KEYPHRASE = "CalriNia";
        private const string USERDATA_FOLDER = "UserData";

        /// <summary>
        /// Set in StartInitialization and then copied to the service's UserDirectoryPath, which all
        /// later lookups read.
        /// </summary>
        private string _userStorageLocationPath;


        protected override void OnAllServicesRegistered(CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            base.OnAllServicesRegistered(eventArgs);
            // Services must be fetched before the self-initialization callback can run, because
            // StartInitialization reads _userManagementService.
            GetServices();

            RegisterToServiceSelfInitialization<ICalriNiaUserManagementService>(StartInitialization);
        }

        // Wait for the UserManagementService to be loaded and get passed in service registry event args to start the asynchronous initialization process
        private void StartInitialization(CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            // The callback may arrive before the service is ready; in that case nothing happens
            // here.
            if (!_userManagementService.IsSelfInitialized) return;

            // Resolved on the calling thread so the pooled work below only uses a plain string
            // instead of Unity's Application API.
            _userStorageLocationPath = Path.Combine(Application.persistentDataPath, USERDATA_FOLDER);

            // Fire-and-forget: exceptions from InitializeAsync stay inside the returned task and
            // are not observed here.
            Task.Run(async () =>
            {
                await InitializeAsync();
            });
        }

        /// <summary>
        /// Order matters: the service's UserDirectoryPath has to be set before guest creation and
        /// the system user lookup, since both list and combine paths from it.
        /// </summary>
        private async Task InitializeAsync()
        {
            await CreateCalriniaSpaceFolderAsync();
            await CreateUserFolderAsync(_userStorageLocationPath);
            _userManagementService.UserDirectoryPath = _userStorageLocationPath;

            await CreateGuestUserAccountAsync();
            await FindDefaultSystemUser();
        }

        private async UniTask CreateCalriniaSpaceFolderAsync()
        {
            // Yields first so the caller continues before any thread switching starts.
            await UniTask.Yield();

            // The directory path is resolved on the main thread, and the folder itself is created
            // back on the task pool.
            await UniTask.SwitchToMainThread();
            string collectionPath = new CalriNiaDirectory(@"root\knownfolders\3d objects\", true, false).FullSystemPath;
            string calriniaSpacePath = Path.Combine(collectionPath, "Calrinia Space");
            await UniTask.SwitchToTaskPool();

            await CreateUserFolderAsync(calriniaSpacePath);
        }

        /// <summary>
        /// Registers a normal account whose display name is the user name; avatar and icon paths
        /// point at files in the users folder root when they exist, otherwise they are empty.
        /// </summary>
        private async Task<ICalriNiaUserAccount> RegisterUserAsync(string userName, string password)
        {
            string usersFolderPath = _userManagementService.UserDirectoryPath;
            string avatarFilePath = Path.Combine(usersFolderPath, _serviceConfiguration.UserAvatarFileName);
            string accountIconFilePath = Path.Combine(usersFolderPath, _serviceConfiguration.UserAccountIconFileName);

            var userAccount = await RegisterUserAsync(userName, password, AccountType.Normal, userName, usersFolderPath, File.Exists(avatarFilePath) ? avatarFilePath : "", File.Exists(accountIconFilePath) ? accountIconFilePath : "");

            if (userAccount != null)
                return userAccount;

            return null;
        }

        /// <summary>
        /// Creates the account and then logs it in; null means the profile already existed,
        /// creation failed or the login failed. An empty display name falls back to the user name.
        /// </summary>
        private async Task<ICalriNiaUserAccount> RegisterUserAsync(string userName, string password, AccountType accountType = AccountType.Normal, string displayName = "", string userDirectoryFullDisplayPath = "", string userAvatarFileFullDisplayPath = "",
            string userAccountIconFileFullDisplayPath = "")
        {
            var userAccount = await CreateUserAccountWithParametersAsync(userName, password, accountType, string.IsNullOrEmpty(displayName) ? userName : displayName, userDirectoryFullDisplayPath, userAvatarFileFullDisplayPath, userAccountIconFileFullDisplayPath);
            if (userAccount != null)
            {
                bool success = await TryLoginUserAsync(userName, password);
                if (success)
                {
                    return userAccount;
                }

                UnityEngine.Debug.Log("Login Failed!");
            }

            return null;
        }


        /// <summary>
        /// This method is used to asynchronously create a new user account with the provided parameters.
        /// </summary>
        /// <param name="userName">Username. Must be unique for each account.</param>
        /// <param name="password">Password for account creation.</param>
        /// <param name="accountType">Standard CalriNiaAccountTypes: Normal, Guest</param>
        /// <param name="displayName">The displayed name.</param>
        /// <param name="userDirectoryFullDisplayPath">The cross platform path on windows systems.</param>
        /// <param name="userAvatarFileFullDisplayPath">The cross platform direct path to the user avatar in the users folder.</param>
        /// <param name="userAccountIconFileFullDisplayPath">The cross platform direct path to the icon in the users folder.</param>
        /// <returns>All implemented Properties have sensible standard values.</returns>
        private async Task<ICalriNiaUserAccount> CreateUserAccountWithParametersAsync(string userName, string password, AccountType accountType = AccountType.Normal,
            string displayName = "CalriNia", string userDirectoryFullDisplayPath = "", string userAvatarFileFullDisplayPath = "", string userAccountIconFileFullDisplayPath = "")
        {
            // Only property containers for types the service has registered are built; the rest
            // are left out of the dictionary.
            CreateUserAccountParameters(userName, password, out var credentials, out var propertyContainers, accountType, displayName, userDirectoryFullDisplayPath, userAvatarFileFullDisplayPath, userAccountIconFileFullDisplayPath);

            // Returns null when a profile folder or file with the same lowercased name already
            // exists.
            var userAccount = await CreateUserAccountAsync(credentials, propertyContainers);
            if (userAccount != null)
                return userAccount;

            return null;
        }


        /// <summary>
        /// Attempts to log in a user with the provided username and password.
        /// </summary>
        /// <param name="userName">The username of the account to login.</param>
        /// <param name="password">The clear (unencrypted) password.</param>
        /// <returns>If the username or password is incorrect, the account does not exist or the provided password is empty or null returns false.</returns>
        public async Task<bool> TryLoginUserAsync(string userName, string password)
        {
            // Remembered so HandOverUser can move the SendCredentials subscription from this user
            // to the new one.
            _previousUser = _userManagementService.GetCurrentUser();

            // The current user must be logged out first; if that fails no account is loaded and
            // the previous user is cleared.
            bool logoutSuccessful = await TryLogoutCurrentUserAsync();
            if (logoutSuccessful)
            {
                // Padded the same way as in TryChangeUserAccountProperty, so both paths build
                // identical credentials from the same input.
                password = NormalizePassword(password);
                var credentials = CreateCredentials(userName, password);

                // Reads and decrypts the user's data file; null covers a missing profile, a
                // missing file, a wrong password and corrupt data.
                var userAccount = await LoadUserAccountAsync(credentials);

                if (userAccount != null)
                {
                    // These subscriptions stay in place until the service calls back:
                    // LoginUserAsync removes the first two, HandOverUser removes itself.
                    _loginResult += _userManagementService.OnLoginResult;
                    _userManagementService.OnUserLoginRequested += LoginUser;
                    _userManagementService.LoginResult += HandOverUser;

                    // Set before _loginResult is invoked, so LoginUser has an account to pass when
                    // the service raises its login request.
                    _loginCandidate = userAccount;

                    if (_loginResult != null)
                        return _loginResult.Invoke(true);
                }

                UnityEngine.Debug.Log($"Could not load user {userName}.");

                // On a failed load nothing has been subscribed in this attempt, so the delegate
                // may be empty and false is returned directly.
                if (_loginResult == null)
                    return false;

                return _loginResult.Invoke(false);
            }

            _previousUser = null;
            return false;
        }

        public async Task<bool> TryLogoutCurrentUserAsync()
        {
            ICalriNiaUserAccount userAccount = _userManagementService.GetCurrentUser();

            // No user is loggedin so logging out is always successFull
            if (userAccount == null)
                return true;

            // OnLogoutResult unsubscribes itself when raised, so this subscription lasts for one
            // logout only.
            _userManagementService.LogoutResult += OnLogoutResult;
            if (await _userManagementService.TryLogoutCurrentUserAsync())
            {
                // The logged-out account no longer gets credentials from this mediator.
                userAccount.OnCredentialsRequested -= SendCredentials;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Minimal password has to be 8 characters long
        /// </summary>
        /// <param name="password"></param>
        /// <returns> A normalized password used for encryption </returns>
        private string NormalizePassword(string password)
        {
            // Length is measured on the trimmed text but digits are appended to the untrimmed
            // password, e.g. "abc" becomes "abc01234" and "  ab" becomes "  ab012345"; 8 or more
            // trimmed characters pass unchanged.
            int passwordLength = password.Trim().Length;

            if (passwordLength < 8)
            {
                int additionalDigits = 8 - passwordLength;
                for (int i = 0; i < additionalDigits; i++)
                {
                    password += $"{i}";
                }
            }
            return password;
        }

        /// <summary>
        /// Changes a property of the current user through the service; false when no user is logged
        /// in, the user is a guest or the service rejects the password or change. On success the
        /// account folder is ensured and, unless saveUserAccount is false, the account file is
        /// rewritten.
        /// </summary>
        public async Task<bool> TryChangeUserAccountProperty(string password, Type userAccountPropertyInterfaceType, IUserAccountPropertyContainer propertyContainer, bool saveUserAccount = true)
        {
            ICalriNiaUserAccount userAccount = _userManagementService.GetCurrentUser();
            if (CheckUserAccountAppropriateness(userAccount))
            {
                password = NormalizePassword(password);
                if (_userManagementService.TryChangeUserAccountProperty(userAccount.Credentials.UserName, password, userAccountPropertyInterfaceType, propertyContainer))
                {
                    string userName = userAccount.Credentials.UserName;
                    // Also creates the account folder when no matching profile entry exists, so
                    // the save below has a target.
                    string userDirectory = await GetAccountDirectoryAsync(userName);

                    if (saveUserAccount)
                    {
                        await SaveUserAccountAsync(userAccount, userDirectory);
                    }
                    return true;
                }
            }
            return false;
        }

        private ICalriNiaUserCredentials CreateCredentials(string userName, string passWord)
        {
            return new BaseCalriNiaCredentials(userName, passWord);
        }

        private void GetServices()
        {
            _userManagementService = CalnoDex.GetService<ICalriNiaUserManagementService>();
            _encryption = new SettingsEncryption();

            // The same service object is cast to IVeldeLinService to reach its configuration; an
            // object not implementing that interface throws InvalidCastException here.
            var veldeLinService = (IVeldeLinService)_userManagementService;
            _serviceConfiguration = (CalriNiaUserManagementServiceConfiguration)veldeLinService.ServiceConfiguration.ConfigurationProfile;
        }

        private async Task CreateUserFolderAsync(string userStorageLocationPath)
        {
            // Directory.CreateDirectory does nothing if the folder already exists, so repeated
            // initialization is harmless.
            await Task.Run(() => Directory.CreateDirectory(userStorageLocationPath));
        }

        /// <summary>
        /// Profile names are compared lowercased, but the returned path keeps the given case, e.g.
        /// "Alice" matches an existing "alice" entry and returns UserData/Alice.
        /// </summary>
        private async Task<string> GetAccountDirectoryAsync(string userName)
        {
            List<string> existingProfiles = await GetAllExistingProfileNames();
            string accountDirectory = Path.Combine(_userManagementService.UserDirectoryPath, userName);

            if (existingProfiles.Contains(userName.ToLowerInvariant()))
            {
                return accountDirectory;
            }

            // Created synchronously on whichever thread is running the continuation.
            Directory.CreateDirectory(accountDirectory);
            return accountDirectory;
        }

        /// <summary>
        /// Copies the keys of the service's registered properties so callers can test which
        /// property kinds exist.
        /// </summary>
        private HashSet<Type> GetUserAccountPropertyTypes()
        {
            var userAccountPropertyTypes = new HashSet<Type>();
            foreach (var type in _userManagementService.UserAccountProperties.Keys)
            {
                userAccountPropertyTypes.Add(type);
            }

            return userAccountPropertyTypes;
        }

        private async Task<List<string>> GetAllExistingProfileNames()
        {
            // Lists files as well as folders, so the avatar or icon file in the users folder also
            // appears as a lowercased name with its extension.
            string[] existingProfiles = await Task.Run(() =>
            {
                return Directory.GetFileSystemEntries(_userManagementService.UserDirectoryPath);
            });
            var existingProfileNames = new List<string>();

            foreach (var profile in existingProfiles)
            {
                existingProfileNames.Add(Path.GetFileName(profile).ToLowerInvariant());
            }

            return existingProfileNames;
        }

        /// <summary>
        /// A logged-in user passes unless the account type property is registered and marks the
        /// user as Guest; without that property, every logged-in user passes.
        /// </summary>
        private bool CheckUserAccountAppropriateness(ICalriNiaUserAccount userAccount)
        {
            if (userAccount == null)
            {
                UnityEngine.Debug.Log("Could not change password. No user is logged in.");
                return false;
            }

            var userAccountPropertyTypes = GetUserAccountPropertyTypes();
            if (userAccountPropertyTypes.Contains(typeof(IAccountTypeUserAccountProperty)))
            {
                // The cast assumes the service returns AccountTypeProperty for this interface; any
                // other type throws InvalidCastException.
                var property = (AccountTypeProperty)_userManagementService.GetUserAccountProperty<IAccountTypeUserAccountProperty>(userAccount);
                if (property.Property == AccountType.Guest)
                {
                    UnityEngine.Debug.Log("Cannot change password or Account Properties of Guest Users.");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Creates the basic user account with all the properties.
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="credentials"></param>
        /// <param name="propertyContainers"></param>
        private void CreateUserAccountParameters(string userName, string password, out BaseCalriNiaCredentials credentials, out Dictionary<Type, IUserAccountPropertyContainer> propertyContainers, AccountType accountType = AccountType.Normal,
            string displayName = "CalriNia", string userDirectoryFullDisplayPath = "", string userAvatarFullDisplayPath = "", string userAccountIconFullDisplayPath = "")
        {
            // The cast to BaseCalriNiaCredentials matches what CreateCredentials constructs.
            credentials = CreateCredentials(userName, password) as BaseCalriNiaCredentials;
            propertyContainers = new Dictionary<Type, IUserAccountPropertyContainer>();

            var userAccountPropertyTypes = GetUserAccountPropertyTypes();
            if (userAccountPropertyTypes.Contains(typeof(IAccountTypeUserAccountProperty)))
            {
                var property = new AccountTypePropertyContainer(); // property has to be constructed first since it influences other properties!
                property.UserAccountType = accountType;

                propertyContainers[typeof(IAccountTypeUserAccountProperty)] = property;
            }

            if (userAccountPropertyTypes.Contains(typeof(IDisplayNameUserAccountProperty)))
            {
                var property = new DisplayNamePropertyContainer();
                property.DisplayName = displayName;

                propertyContainers[typeof(IDisplayNameUserAccountProperty)] = property;
            }

            if (userAccountPropertyTypes.Contains(typeof(IUserDirectoryUserAccountProperty)))
            {
                // Directory, avatar and icon share one container class and differ only by the
                // interface type used as key.
                var property = new AssetReferencePropertyContainer();
                property.AssetReferenceFullDisplayPath = userDirectoryFullDisplayPath;

                propertyContainers[typeof(IUserDirectoryUserAccountProperty)] = property;
            }

            if (userAccountPropertyTypes.Contains(typeof(IAvatarReferenceUserAccountProperty)))
            {
                var property = new AssetReferencePropertyContainer();
                property.AssetReferenceFullDisplayPath = userAvatarFullDisplayPath;

                propertyContainers[typeof(IAvatarReferenceUserAccountProperty)] = property;
            }

            if (userAccountPropertyTypes.Contains(typeof(IAccountIconReferenceUserAccountProperty)))
            {
                var property = new AssetReferencePropertyContainer();
                property.AssetReferenceFullDisplayPath = userAccountIconFullDisplayPath;

                propertyContainers[typeof(IAccountIconReferenceUserAccountProperty)] = property;
            }
        }

        private async Task<ICalriNiaUserAccount> CreateUserAccountAsync(ICalriNiaUserCredentials credentials, Dictionary<Type, IUserAccountPropertyContainer> propertyContainers)
        {
            // An existing entry with the same lowercased name aborts creation and returns null, so
            // the guest profile is created only on the first run.
            List<string> existingProfiles = await GetAllExistingProfileNames();
            bool userProfileExists = existingProfiles.Contains(credentials.UserName.ToLowerInvariant());

            if (!userProfileExists)
            {
                // The account folder is created before the service builds the account, so the save
                // below always has a directory.
                string accountDirectoryPath = await GetAccountDirectoryAsync(credentials.UserName);
                var userAccount = await _userManagementService.CreateNewUserAccountAsync(credentials, propertyContainers);
                await SaveUserAccountAsync(userAccount, accountDirectoryPath);

                // The success message is queued to the main thread rather than logged from the
                // pooled thread.
                CalnoDex.EnqueueActionToMainThreadQueue(() => UnityEngine.Debug.Log("User successfully created."));
                return userAccount;
            }

            return null;
        }

        private async Task SaveUserAccountAsync(ICalriNiaUserAccount userAccount, string saveDirectory)
        {
            // A null serialization result skips the save without any message.
            if (!TrySerializeAccountInformation(userAccount, out var data))
                return;

            // The credentials apply the encryption function themselves, so the password never
            // leaves the credentials object here.
            byte[] encryptedData = userAccount.Credentials.EncryptInternally(_encryption.EncryptBytes, data);

            string savePath = Path.Combine(saveDirectory, _serviceConfiguration.UserDataFileName);
            // Overwrites any existing data file for the user.
            await Task.Run(() => File.WriteAllBytes(savePath, encryptedData));
        }

        private async Task<ICalriNiaUserAccount> LoadUserAccountAsync(ICalriNiaUserCredentials credentials)
        {
            List<string> existingProfiles = await GetAllExistingProfileNames();
            // The existence check is case-insensitive, but the folder path below is built with the
            // name as given.
            bool userProfileExists = existingProfiles.Contains(credentials.UserName.ToLowerInvariant());

            if (!userProfileExists)
            {
                UnityEngine.Debug.Log("User " + credentials.UserName + " does not exist");
                return null;
            }

            string directoryPath = Path.Combine(_userManagementService.UserDirectoryPath, credentials.UserName);
            var userAccount = await LoadUserAccountAsync(directoryPath, credentials);
            if (userAccount != null)
                return userAccount;

            UnityEngine.Debug.LogWarning($"Unable to load User File.");
            return null;
        }

        private async Task<ICalriNiaUserAccount> LoadUserAccountAsync(string accountDirectoryPath, ICalriNiaUserCredentials credentials)
        {
            string userFilePath = Path.Combine(accountDirectoryPath, _serviceConfiguration.UserDataFileName);

            bool userFileExists = await Task.Run(() => File.Exists(userFilePath));
            if (!userFileExists)
                return null;

            var encryptedData = await Task.Run(() => File.ReadAllBytes(userFilePath));

            // A decryption failure is reported as a wrong password, since the credentials'
            // password is what drives decryption.
            if (!credentials.TryDecryptInternally(_encryption.TryDecryptBytes, encryptedData, out var decryptedUserData))
            {
                UnityEngine.Debug.Log("Wrong password provided.");
                return null;
            }

            // Dropping references to the raw and decrypted bytes lets the forced collection after
            // login reclaim them.
            encryptedData = null;

            if (!TryDeserializeAccountInformation(decryptedUserData, out var userAccount))
            {
                UnityEngine.Debug.Log("User Account data is corrupt.");
                decryptedUserData = null;

                return null;
            }

            decryptedUserData = null;

            return userAccount;
        }

        private bool TrySerializeAccountInformation(ICalriNiaUserAccount userAccount, out byte[] serializedData)
        {
            serializedData = UserAccountSerializer.SerializeUserAccount(userAccount);

            if (serializedData == null)
                return false;

            return true;
        }

        /// <summary>
        /// Any exception during deserialization is caught, logged and turned into a false result
        /// with a null account.
        /// </summary>
        private bool TryDeserializeAccountInformation(byte[] decryptedData, out ICalriNiaUserAccount userAccount)
        {
            try
            {
                var propertyTypes = new List<Type>(_userManagementService.UserAccountProperties.Count);
                foreach (var type in _userManagementService.UserAccountProperties.Keys)
                {
                    propertyTypes.Add(type);
                }

                // The configured account type is cast to Type; the registered property types tell
                // the serializer which properties to restore.
                userAccount = UserAccountSerializer.DeserializeUserAccount(decryptedData, (Type)_serviceConfiguration.UserAccountType, propertyTypes);
                return true;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e.GetType() + ": " + e.Message);
                userAccount = null;
                return false;
            }
        }

        /// <summary>
        /// Forces a full collection and waits for finalizers; called after a login finishes and
        /// after a successful hand-over.
        /// </summary>
        private void GarbageCollectMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        // Login as a Request
        private void LoginUser(UserLoginCallback callback)
        {
            // Handler for the service's login request; the callback is awaited on the thread pool
            // so the raising thread is not blocked.
            Task.Run(async () =>
            {
                await LoginUserAsync(callback);
            });
        }

        private async Task LoginUserAsync(UserLoginCallback callback)
        {
            // Passes the staged candidate to the service's callback, whose result decides the log
            // message.
            bool successful = await callback(_loginCandidate);
            // Switching to the main thread lets the log call use gameObject as its context.
            await UniTask.SwitchToMainThread();
            if (successful)
                UnityEngine.Debug.Log($"User \"{_loginCandidate.Credentials.UserName}\" has been logged in.", gameObject);
            else
                UnityEngine.Debug.Log("Login failed.", gameObject);

            // Release login subscriptions
            _loginResult -= _userManagementService.OnLoginResult;
            // HandOverUser is not removed here; it removes itself when the service reports the
            // login result.
            _userManagementService.OnUserLoginRequested -= LoginUser;
            _loginCandidate = null;

            GarbageCollectMemory();
        }

        /// <summary>
        /// Subscription to pass the login result to a specific user and releases the subscription to the login result for the service.
        /// </summary>
        /// <param name="loginSuccessful"></param>
        private void HandOverUser(bool loginSuccessful)
        {
            // On failure the previous user keeps its subscription and _previousUser is not
            // cleared.
            if (loginSuccessful)
            {
                if (_previousUser != null)
                {
                    _previousUser.OnCredentialsRequested -= SendCredentials;
                }

                ICalriNiaUserAccount userAccount = _userManagementService.GetCurrentUser();
                if (userAccount != null)
                    userAccount.OnCredentialsRequested += SendCredentials;

                _previousUser = null;

                GarbageCollectMemory();
            }

            // Always unsubscribes, so each login attempt gets at most one hand-over.
            _userManagementService.LoginResult -= HandOverUser;
        }

        private void OnLogoutResult(bool logoutWasSuccessful)
        {
            // One-shot handler: it removes itself before reporting the outcome.
            _userManagementService.LogoutResult -= OnLogoutResult;

            if (logoutWasSuccessful)
                UnityEngine.Debug.LogWarning("Logout successful.");
            else
                UnityEngine.Debug.LogWarning("Logout failed.");
        }

        /// <summary>
        /// Answers an account's credentials request with the current user's name and the given new
        /// password; does nothing when no user is logged in. The new password is not padded here.
        /// </summary>
        private void SendCredentials(string newPassword, CredentialsCreatedCallback callback)
        {
            ICalriNiaUserAccount currentUser = _userManagementService.GetCurrentUser();
            if (currentUser == null)
                return;

            var credentials = CreateCredentials(currentUser.Credentials.UserName, newPassword);

            callback(credentials);
        }

        /// <summary>
        /// Unlike RegisterUserAsync this only creates the guest profile without logging in, and
        /// returns null when the guest profile already exists.
        /// </summary>
        private async Task<ICalriNiaUserAccount> CreateGuestUserAccountAsync()
        {
            string usersFolderPath = _userManagementService.UserDirectoryPath;
            string avatarFilePath = Path.Combine(usersFolderPath, _serviceConfiguration.UserAvatarFileName);
            string accountIconFilePath = Path.Combine(usersFolderPath, _serviceConfiguration.UserAccountIconFileName);

            string usedAvatarFilePath = File.Exists(avatarFilePath) ? avatarFilePath : "";
            string usedAccountIconFilePath = File.Exists(accountIconFilePath) ? accountIconFilePath : "";

            var guestUserAccount = await CreateUserAccountWithParametersAsync(GUEST_USERNAME, GUEST_KEYPHRASE, AccountType.Guest, "CalriNia Guest", usersFolderPath, usedAvatarFilePath, usedAccountIconFilePath);

            if (guestUserAccount != null)
                return guestUserAccount;

            return null;
        }

        private async Task FindDefaultSystemUser()
        {
            // If the service has not finished its system user query, continue from its completion
            // event; otherwise proceed at once.
            if (!_userManagementService.SystemUserQueryCompleted)
            {
                _userManagementService.OnSystemUserQueryCompleted += OnSystemUserQueryCompleted;
            }
            else
            {
                await OnSystemUserQueryCompletedAsync();
            }
        }

        private void OnSystemUserQueryCompleted()
        {
            // One-shot handler; the follow-up work runs on the thread pool.
            _userManagementService.OnSystemUserQueryCompleted -= OnSystemUserQueryCompleted;
            Task.Run(async () => await OnSystemUserQueryCompletedAsync());
        }

        private async Task OnSystemUserQueryCompletedAsync()
        {
            // Once the query is reported complete, the attempt proceeds even with an empty name,
            // which falls through to the guest login; otherwise it waits for OnSystemUserFound.
            if (!string.IsNullOrEmpty(_userManagementService.SystemUserName) || _userManagementService.SystemUserQueryCompleted)
            {
                await TryLoginOrRegisterSystemUserAsync(_userManagementService.SystemUserName);
            }
            else
            {
                _userManagementService.OnSystemUserFound += LoginSystemUser;
            }
        }

        /// <summary>
        /// Tries the named user with the guest keyphrase, registers it if that login fails, and
        /// falls back to the guest. For an existing "alice" profile whose login fails,
        /// RegisterUserAsync returns null because the profile exists, so the guest is logged in.
        /// </summary>
        private async Task<bool> TryLoginOrRegisterSystemUserAsync(string userName)
        {
            bool loginSucceeded = false;

            if (!string.IsNullOrEmpty(userName))
            {
                bool userExists = (await GetAllExistingProfileNames()).Contains(userName.ToLowerInvariant());
                if (userExists)
                {
                    loginSucceeded = await TryLoginUserAsync(userName, GUEST_KEYPHRASE);
                }

                if (!loginSucceeded)
                {
                    var account = await RegisterUserAsync(userName, GUEST_KEYPHRASE);
                    loginSucceeded = account != null;
                }
            }

            if (!loginSucceeded)
            {
                loginSucceeded = await TryLoginUserAsync(GUEST_USERNAME, GUEST_KEYPHRASE);
            }

            return loginSucceeded;
        }

        private void LoginSystemUser(string userName, string displayName)
        {
            // One-shot handler; the login runs on the thread pool.
            _userManagementService.OnSystemUserFound -= LoginSystemUser;
            Task.Run(async () => await LoginSystemUserAsync(userName, displayName));
        }

        private async Task LoginSystemUserAsync(string userName, string displayName)
        {
            // The display name reported by the service is applied only after a successful login or
            // registration.
            if (await TryLoginOrRegisterSystemUserAsync(userName))
            {
                if (_userManagementService.GetCurrentUser() != null)
                {
                    var propertyContainer = new DisplayNamePropertyContainer();
                    propertyContainer.DisplayName = displayName;
                    // Uses the guest keyphrase that system users are registered with and skips
                    // saving. If the fallback logged in the guest, CheckUserAccountAppropriateness
                    // rejects the change when the account type property is registered.
                    await TryChangeUserAccountProperty(GUEST_KEYPHRASE, typeof(IDisplayNameUserAccountProperty), propertyContainer, false);
                }
            }
        }
    }
}
