using System;
using System.Collections.Generic;

namespace CalriNia.VeldeLin.Definitions.UserManagementService
{
    /// <summary>
    /// A login account with credentials and additional user dependent properties.
    /// </summary>
    public interface ICalriNiaUserAccount
    {
        /// <summary>
        /// The user account properties by their interface type
        /// </summary>
        Dictionary<Type, ICalriNiaUserAccountProperty> UserAccountProperties { get; set; }

        /// <summary>
        /// Credentials of the user. Necessary for logging into the system
        /// </summary>
        ICalriNiaUserCredentials Credentials { get; }

        /// <summary>
        /// Unique signature of an account which signals if a certain account exists or not.
        /// </summary>
        string Signature { get; }

        /// <summary>
        /// Checks if the given password is valid
        /// </summary>
        bool CheckPassword(string password);

        /// <summary>
        /// Changes the password of the user
        /// </summary>
        void ChangePassword(string newPassword);

        /// <summary>
        /// Raised to request new credentials the account can store internally
        /// </summary>
        event Action<string, CredentialsCreatedCallback> OnCredentialsRequested;
    }
}
