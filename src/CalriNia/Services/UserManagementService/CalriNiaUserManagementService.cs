using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.UserManagementService;

using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;

using UnityEngine;

namespace CalriNia.Services.UserManagementService
{
    using System.Security.Cryptography;
    using System.Threading.Tasks;
    using CalriNia.VeldeLin.Definitions.FileIOService;
    using System;
    using System.Collections.Generic;
    using Cysharp.Threading.Tasks;

    /// <summary>
    /// General Runtime Implementation of the ICalriNiaUserManagementService, which provides Lifecycle Callbacks, User Login- and Logout and 
    /// User data Validation.
    /// </summary>
    public class CalriNiaUserManagementService : BaseVeldeLinService, ICalriNiaUserManagementService
    {
        #region Class internal handling
        public CalriNiaUserManagementService(CalriNiaUserManagementServiceConfiguration configurationProfile, System.Type appServiceInterfaceType) : base(configurationProfile, appServiceInterfaceType)
        {
            _appServiceProfile = configurationProfile;
        }

        /// <summary>
        /// The initialization function. Override this to do initialization code for a service.
        /// </summary>
        protected override void Initialize()
        {
            // Retrieve the userAccountPropertyClassTypes and store them in a dictionary.
            foreach (var userAccountProperty in _appServiceProfile.UserAccountProperties)
            {
                var propertyInterfaceType = userAccountProperty.UserAccountPropertyType.Type;
                _userAccountProperties[userAccountProperty.UserAccountPropertyInterfaceType.Type] = propertyInterfaceType;
            }

            QuerySystemUserInBackgroundThread();
        }

        /// <summary>
        /// Queries the windows system user.
        /// </summary>
        private async UniTask QuerySystemUserInBackgroundThread()
        {
            await UniTask.SwitchToMainThread();
            await QuerySystemUser();
        }

        /// <summary>
        /// Queries the Windows system user.
        /// </summary>
        private async UniTask QuerySystemUser()
        {
            string windowsMachineName = "";
            string displayName = "";

            windowsMachineName = System.Environment.UserName;

            if (string.IsNullOrWhiteSpace(displayName))
            {
                displayName = windowsMachineName;
            }

            SystemUserName = windowsMachineName;
            _systemUserQueryCompleted = true;
            RunOnMainThread(() => { OnSystemUserQueryCompleted?.Invoke(); });
            RunOnMainThread(() => { OnSystemUserFound?.Invoke(SystemUserName, displayName); });
        }
        #endregion

        #region Event handling
        /// <summary>
        /// Called when a  user requested a login.
        /// </summary>
        public event Action<UserLoginCallback> OnUserLoginRequested;

        /// <summary>
        /// Results of the login Callback call. 
        /// </summary>
        public event Action<bool> LoginResult;
        public event Action<bool> LogoutResult;

        /// <summary>
        /// Called when the system user was found.
        /// </summary>
        public event Action<string, string> OnSystemUserFound;
        public event Action OnSystemUserQueryCompleted;

        /// <summary>
        /// Called when the user directory path was successfully retrieved
        /// </summary>
        public event Action<string> OnUserDirectoryFound;

        /// <summary>
        /// Flag that indicates if the system user has been queried asynchronously.
        /// </summary>
        private bool _systemUserQueryCompleted = false;
        public bool SystemUserQueryCompleted => _systemUserQueryCompleted;
        #endregion

        #region Events
        public event UserAccountPropertyChangeEventHandler<UserAccountPropertyEventArgs> CurrentUserAccountPropertyUpdated;
        public event Action<ICalriNiaUserAccount> CurrentUserPasswordUpdated;
        public event Action<ICalriNiaUserAccount> NewCurrentUser;        
        #endregion

        #region Class private properties

        private CalriNiaUserManagementServiceConfiguration _appServiceProfile;
        private ICalriNiaUserAccount _currentUser;

        /// <summary>
        /// Contains the path to the the currently applicable user directory
        /// </summary>
        private string _userDirectoryPath;
        private Dictionary<Type, Type> _userAccountProperties = new Dictionary<Type, Type>();
        #endregion

        #region Class public properties

        /// <summary>
        /// Contains the path to the the user directory valid for the currently signed in user
        /// </summary>
        public string UserDirectoryPath
        {
            get => _userDirectoryPath;
            set
            {
                _userDirectoryPath = value;
                RunOnMainThread(() => { OnUserDirectoryFound?.Invoke(value); });
            }
        }

        public string SystemUserName { get; private set; }

        /// <summary>
        /// This Dictionary stores the all current possible UserAccountProperty implementation classes.
        /// </summary>
        public Dictionary<Type, Type> UserAccountProperties { get => _userAccountProperties; private set => _userAccountProperties = value; }
        #endregion

        #region Interface implementations

        /// <summary>
        /// Returns a ICalriNiaUserAccount instance for the currently logged in user.
        /// </summary>
        public ICalriNiaUserAccount GetCurrentUser()
        {
            return _currentUser;
        }

        /// <summary>
        /// Returns the current value of the requested user account property
        /// </summary>
        /// <typeparam name="T">the requested user account property</typeparam>
        /// <param name="userAccount">the user account to check</param>
        public T GetUserAccountProperty<T>(ICalriNiaUserAccount userAccount) where T : ICalriNiaUserAccountProperty
        {
            Type userAccountPropertyInterfaceType = typeof(T);
            Dictionary<Type, ICalriNiaUserAccountProperty> userAccountProperties = userAccount.UserAccountProperties;

            if (userAccountProperties.ContainsKey(userAccountPropertyInterfaceType))
            {
                return (T)userAccountProperties[userAccountPropertyInterfaceType];
            }

            return default(T);
        }

        /// <summary>
        /// Creates a new user account with the given credentials and properties
        /// </summary>
        public Task<ICalriNiaUserAccount> CreateNewUserAccountAsync(ICalriNiaUserCredentials credentials, Dictionary<Type, IUserAccountPropertyContainer> propertyContainers)
        {
            string userSignature = CreateUserSignature();
            Type userAccountType = _appServiceProfile.UserAccountType;
            ICalriNiaUserAccount userAccount = (ICalriNiaUserAccount)Activator.CreateInstance(userAccountType, credentials, userSignature);

            foreach (Type key in _userAccountProperties.Keys)
            {
                Type userAccountPropertyType = _userAccountProperties[key];
                var newProperty = (ICalriNiaUserAccountProperty)Activator.CreateInstance(userAccountPropertyType, propertyContainers[key]);
                userAccount.UserAccountProperties[key] = newProperty;
            }

            return Task.FromResult(userAccount);
        }

        /// <summary>
        /// Function that is called by an external Login method, when a Login attempt was done.
        /// </summary>
        /// <param name="loginSuccessful">whether the login attempt was successful.</param>
        public bool OnLoginResult(bool loginSuccessful)
        {
            if (loginSuccessful)
            {
                RunOnMainThread(() => { OnUserLoginRequested?.Invoke(OnLoginSuccessful); });
                return true;
            }

            return false;
        }

        /// <summary>
        /// Tries the change the current user to Guest user. Returns true if successful, otherwise false.
        /// </summary>
        public async Task<bool> TryLogoutCurrentUserAsync()
        {
            if(await TryChangeCurrentUserAsync(null))
            {
                RunOnMainThread(() => { LogoutResult?.Invoke(true); });
                return true;
            }

            RunOnMainThread(() => { LogoutResult?.Invoke(false); });
            return false;
        }

        /// <summary>
        /// Tries to change a user Account Property of the currently logged in user.
        /// </summary>
        public bool TryChangeUserAccountProperty(string userName, string password, Type userAccountPropertyInterfaceType, IUserAccountPropertyContainer propertyContainer)
        {            
            if (CredentialCheck(userName, password) && UserAccountProperties.ContainsKey(userAccountPropertyInterfaceType))
            {
                var propertyInstance = (ICalriNiaUserAccountProperty)Activator.CreateInstance(UserAccountProperties[userAccountPropertyInterfaceType], propertyContainer);
                _currentUser.UserAccountProperties[userAccountPropertyInterfaceType] = propertyInstance;

                //Call the apropriate events
                RunOnMainThread(() => { CurrentUserAccountPropertyUpdated?.Invoke(this, new UserAccountPropertyEventArgs(_currentUser, propertyInstance, userAccountPropertyInterfaceType, propertyInstance.GetType())); });
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks if the provided credentials match with the current user account
        /// </summary>
        /// <param name="userName">The provided username</param>
        /// <param name="password">The provided password</param>
        public bool CredentialCheck(string userName, string password)
        {
            if (_currentUser == null || string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                return false;
            }

            if (_currentUser.Credentials.UserName == userName && _currentUser.CheckPassword(password))
            {
                return true;
            }

            return false;
        }

        #endregion

        #region Helper Methods
        /// <summary>
        /// Creates a valid user signature
        /// </summary>
        private string CreateUserSignature()
        {
            var time = DateTime.Now.ToString("yyyyMMddHHmmssf");
            var guid = Guid.NewGuid();

            var signature = Convert.ToBase64String(guid.ToByteArray());
            signature = signature.Replace("=", "");
            signature = signature.Replace("+", "");

            return UserAccountSerializer.ComputeSha256Hash(signature + time);
        }

        /// <summary>
        /// Tries to switch the current user to the account provided
        /// </summary>
        /// <param name="userAccount">The new user account</param>
        private async Task<bool> TrySetCurrentUserAsync(ICalriNiaUserAccount userAccount)
        {
            if(await TryChangeCurrentUserAsync(userAccount))
            {
                RunOnMainThread(() => { LoginResult?.Invoke(true); });
                if (!IsInitialized) OnInitializationCompletedSuccessfully();
                return true;
            }

            RunOnMainThread(() => { LoginResult?.Invoke(false); });
            if (!IsInitialized) OnInitializationCompletedSuccessfully();
            return false;
        }

        /// <summary>
        /// Tries to change the current user.
        /// </summary>
        private Task<bool> TryChangeCurrentUserAsync(ICalriNiaUserAccount userAccount)
        {
            _currentUser = userAccount;

            RunOnMainThread(() => { NewCurrentUser?.Invoke(userAccount); });
            return Task.FromResult(true);
        }

        /// <summary>
        /// Makes the neccessary steps when a login was successful.
        /// </summary>
        private async Task<bool> OnLoginSuccessful(ICalriNiaUserAccount userAccount)
        {
            return await TrySetCurrentUserAsync(userAccount);
        }

        #endregion
    }
}
