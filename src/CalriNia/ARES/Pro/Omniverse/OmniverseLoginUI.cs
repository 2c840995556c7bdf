/*
 * Manual login form for the Omniverse connector. Start subscribes to the connector's status
 * changes and fills in the last used server URL. A status change updates the progress text, the
 * failure text and the list panel, but only while the login panel or the saved-credentials list
 * panel is active. Login writes the entered credentials to the connector, then signs out and
 * reconnects. A context-menu command deletes all saved credentials.
 */
using System;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.Omniverse;
using Microsoft.Win32;
using TMPro;
using UnityEngine;
using Zenject;

namespace CalriNia.Ares.Pro.Omniverse
{
    /// <summary>
    /// Manual login form. It reacts to connector status changes only while the login panel or the
    /// saved-credentials list is shown.
    /// </summary>
    internal class OmniverseLoginUI : CalriNiaGUIElement
    {
        [SerializeField]
        private TMP_InputField _serverUrlInputField;

        [SerializeField]
        private TMP_InputField _emailInputField;

        [SerializeField]
        private TMP_InputField _passwordInputField;

        [SerializeField]
        private GameObject _savedCredentialsListPrefab;

        [SerializeField]
        private GameObject _loginFailedText;

        [SerializeField]
        private GameObject _loggingInProgressText;

        [Inject]
        private readonly LazyInject<OmniverseConnector> _omniverseConnector;

        private GameObject _savedCredentialsList;

        /// <summary>
        /// The status handler checks these two panels to decide whether to react at all.
        /// </summary>
        [SerializeField]
        private GameObject _omniverseLoginListPanel;
        [SerializeField]
        private GameObject _omniverseLoginPanel;

        private async void Start()
        {
            var connector = _omniverseConnector.Value;
            // The handler is attached once in Start and reacts to every later status change.
            connector.ConnectionStatusChanged += (url, status) =>
            {
                // && binds tighter than ||, so the handler exits when the login panel reference is
                // null, or when both panels are inactive.
                if (_omniverseLoginPanel == null || !_omniverseLoginPanel.activeSelf && !_omniverseLoginListPanel.activeSelf)
                {
                    // Don't care about futher updates if neither login element is visible
                    return;
                }

                if (status == ConnectionStatus.Connected)
                {
                    // On success, the progress text and the saved list panel are hidden; the login
                    // panel is left unchanged.
                    _loggingInProgressText.SetActive(false);
                    _omniverseLoginListPanel.SetActive(false);
                }
                else if (status == ConnectionStatus.AuthFailed)
                {
                    Debug.Log("Omniverse: If we used saved credentials, delete them because they trash");
                    // Authentication failure only logs, shows the failure text and hides the
                    // progress text.
                    _loginFailedText.SetActive(true);
                    _loggingInProgressText.SetActive(false);
                }
                else if (status == ConnectionStatus.Connecting)
                {
                    _loggingInProgressText.SetActive(true);
                }
                else if (status == ConnectionStatus.ConnectError)
                {
                    // A connection error gets the same display as an authentication failure; any
                    // other status changes nothing.
                    _loggingInProgressText.SetActive(false);
                    _loginFailedText.SetActive(true);
                }
            };

            
            try
            {
                // An empty or null stored URL keeps whatever the field already holds.
                var lastUsedServerUrl = await connector.GetLastUsedServerUrlAsync();
                if (!string.IsNullOrEmpty(lastUsedServerUrl))
                {
                    _serverUrlInputField.text = lastUsedServerUrl;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        public void OnLoginButtonClicked()
        {
            // Hides the failure message from an earlier attempt before the new one starts.
            _loginFailedText.SetActive(false);
            var connector = _omniverseConnector.Value;
            var serverUrl = _serverUrlInputField.text;
            var username = _emailInputField.text;
            var password = _passwordInputField.text;
            connector.ServerUrl = serverUrl;
            connector.Client.Credentials = new Credentials
            {
                UserName = username,
                Password = password
            };

            _loggingInProgressText.SetActive(true);
            // Signs out of that server before reconnecting with the new credentials.
            connector.Client.SignOut(serverUrl);
            connector.Client.Reconnect(serverUrl);
        }

        public void OnSavedCredentialsButtonClicked()
        {
            // The status handler keeps reacting while the list is shown, so a login from the list
            // closes it.
            _omniverseLoginListPanel.SetActive(true);
            _omniverseLoginPanel.SetActive(false);
        }

        /// <summary>
        /// Can be run from the component's context menu in the Unity inspector.
        /// </summary>
        [UnityEngine.ContextMenu("[Debug] Remove All Credentials")]
        public async void RemoveAllCredentials()
        {
            var savedUsers = await _omniverseConnector.Value.GetAllSavedUsersPerServerAsync();
            foreach (var serverPerUsers in savedUsers)
            {
                var server = serverPerUsers.Key;
                serverPerUsers.Value.ForEach(user =>
                {
                    // Each deletion is started without being awaited, so the method returns before
                    // the deletions finish.
                    _omniverseConnector.Value.DeleteCredentialsAsync(server, user);
                });
            }
        }
    }
}
