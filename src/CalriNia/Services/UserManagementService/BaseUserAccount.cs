/*
 * Holds an account's credentials, its signature and a dictionary of properties keyed by type.
 * Password checks are passed straight to the credentials. A password change does not build
 * credentials itself. It raises OnCredentialsRequested with the new password and a callback.
 * Whichever handler builds the new credentials calls OnCredentialsReceived through that callback,
 * which replaces the stored credentials. With no subscriber, ChangePassword does nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Debug = UnityEngine.Debug;
using CalriNia.VeldeLin.Definitions.UserManagementService;

namespace CalriNia.Services.UserManagementService
{
    /// <summary>
    /// Abstract base class for a login account with credentials. Can hold additional user dependent information
    /// </summary>
    public abstract class BaseUserAccount : ICalriNiaUserAccount
    {
        #region User Account Properties

        /// <summary>
        /// Local dictionary with all the user account properties
        /// </summary>
        protected Dictionary<Type, ICalriNiaUserAccountProperty> _userAccountProperties = new Dictionary<Type, ICalriNiaUserAccountProperty>();

        /// <summary>
        /// Property for accessing the user account properties
        /// </summary>
        public Dictionary<Type, ICalriNiaUserAccountProperty> UserAccountProperties { get => _userAccountProperties; set => _userAccountProperties = value; }

        #endregion
        
        #region Constructor
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="credentials">Credentials of the user</param>
        /// <param name="signature">Unique signature of the account</param>
        public BaseUserAccount(ICalriNiaUserCredentials credentials, string signature)
        {
            // Credentials are not null-checked here; if null is passed, CheckPassword later throws
            // a NullReferenceException.
            _credentials = credentials;
            _signature = signature;
            // Replaces the dictionary made by the field initializer, so every new account starts
            // with no properties.
            _userAccountProperties = new Dictionary<Type, ICalriNiaUserAccountProperty>();
        }
        #endregion
        
        /// <summary>
        /// Credentials of the user. Necessary for logging into the system
        /// </summary>
        protected ICalriNiaUserCredentials _credentials;
        public ICalriNiaUserCredentials Credentials
        {
            get { return _credentials; }
        }

        /// <summary>
        /// Unique signature of an account which signals if a certain account exists or not.
        /// </summary>
        protected readonly string _signature;
        public string Signature
        {
            get { return _signature; }
        }
        
        /// <summary>
        /// Checks if the given password is valid
        /// </summary>
        public bool CheckPassword(string password)
        {
            // With BaseCalriNiaCredentials, this salts and hashes the password and compares it
            // with the stored hash.
            return Credentials.CheckPassword(password);
        }

        /// <summary>
        /// Changes the password of the user
        /// </summary>   
        /// <param name="newPassword">The new password</param>
        public void ChangePassword(string newPassword)
        {
            // The null-conditional call skips the request when no handler is attached, and the
            // password stays unchanged.
            OnCredentialsRequested?.Invoke(newPassword, OnCredentialsReceived);
        }
        
        /// <summary>
        /// Internal event to request new credentials the account can store internally
        /// </summary>
        public event Action<string, CredentialsCreatedCallback> OnCredentialsRequested;
        
        /// <summary>
        /// Internally registered callback for when new credentials are given to the user
        /// </summary>
        /// <param name="newCredentials">The newly created credentials</param>
        private void OnCredentialsReceived(ICalriNiaUserCredentials newCredentials)
        {
            // Replaces the previous credentials wholesale; the old object is no longer referenced
            // by this account.
            _credentials = newCredentials;
        }
    }
}
