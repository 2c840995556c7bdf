/*
 * Defines the contract of a user-management service together with the two delegate types it uses.
 * Login is shaped as a handshake: OnUserLoginRequested hands each subscriber a UserLoginCallback,
 * which the subscriber calls with an account and then awaits for a bool. The outcomes come back
 * through LoginResult and LogoutResult. The remaining members cover discovery of the system user,
 * account creation and per-account properties looked up by type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.VeldeLin.Definitions.UserManagementService;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.Assertions;

namespace CalriNia.VeldeLin.Core.Services
{
    #region interface

    public interface ICalriNiaUserManagementService : IVeldeLinService
    {
        #region events

        event Action<UserLoginCallback> OnUserLoginRequested;
        event Action<bool> LoginResult;
        event Action<bool> LogoutResult;
        event Action<string, string> OnSystemUserFound;
        event Action OnSystemUserQueryCompleted;
        event Action<string> OnUserDirectoryFound;
        event UserAccountPropertyChangeEventHandler<UserAccountPropertyEventArgs> CurrentUserAccountPropertyUpdated;
        event Action<ICalriNiaUserAccount> CurrentUserPasswordUpdated;
        event Action<ICalriNiaUserAccount> NewCurrentUser;

        #endregion

        #region properties

        bool SystemUserQueryCompleted { get; }
        Dictionary<Type, Type> UserAccountProperties { get; }
        string UserDirectoryPath { get; set; }
        string SystemUserName { get; }

        #endregion

        #region methods

        bool CredentialCheck(string userName, string password);
        ICalriNiaUserAccount GetCurrentUser();
        /// <summary>
        /// The constraint limits T to ICalriNiaUserAccountProperty types, and the account is passed
        /// in explicitly rather than taken from GetCurrentUser.
        /// </summary>
        T GetUserAccountProperty<T>(ICalriNiaUserAccount userAccount) where T : ICalriNiaUserAccountProperty;
        Task<ICalriNiaUserAccount> CreateNewUserAccountAsync(ICalriNiaUserCredentials credentials, Dictionary<Type, IUserAccountPropertyContainer> propertyContainers);
        bool OnLoginResult(bool loginSuccessful);
        Task<bool> TryLogoutCurrentUserAsync();
        bool TryChangeUserAccountProperty(string userName, string password, Type userAccountPropertyType, IUserAccountPropertyContainer propertyContainer);

        #endregion
    }

    #endregion

    #region delegate

    public delegate Task<bool> UserLoginCallback(ICalriNiaUserAccount userAccount);
    /// <summary>
    /// The type parameter does not appear in the parameter list, so every closed form of this
    /// delegate has the same (object, UserAccountPropertyEventArgs) signature.
    /// </summary>
    public delegate void UserAccountPropertyChangeEventHandler<ICalriNiaUserAccountProperty>(object sender, UserAccountPropertyEventArgs args);

    #endregion
}
