/*
 * Fills a scrolling list with one button for each saved server and user pair and remembers the
 * last one clicked. On submit, it fetches the stored password for that pair, sets it as the
 * connector's credentials and reconnects to that server.
 */
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace CalriNia.Ares.Pro.Omniverse
{
    internal class OmniverseLoginList : MonoBehaviour
    {
        [SerializeField]
        private GameObject _itemPrefab;

        [SerializeField]
        private GridObjectCollection _scrollingObjectRoot;

        [SerializeField]
        private ScrollingObjectCollection _scrollingObjectCollection;

        [Inject]
        private LazyInject<OmniverseConnector> _connector;

        (string serverUrl, string userName) _selectedServerUserPair;

        /// <summary>
        /// Start is async void, so this try/catch is the only place errors from loading saved users
        /// are handled.
        /// </summary>
        private async void Start()
        {
            try
            {
                var parent = _scrollingObjectRoot.transform;
                var savedItems = await _connector.Value.GetAllSavedUsersPerServerAsync();
                foreach (var serverPerUsers in savedItems)
                {
                    var serverUrl = serverPerUsers.Key;
                    var savedUsers = serverPerUsers.Value;
                    // Iterates over a copy, so the list of users can change without breaking the
                    // loop.
                    foreach (var user in savedUsers.ToList())
                    {
                        // Spawn list item
                        var listItem = Instantiate(_itemPrefab, parent).GetComponent<ButtonConfigHelper>();
                        // The label shows the server on the first line and the user on the second.
                        listItem.MainLabelText = $"{serverUrl}\n{user}";

                        // Each foreach iteration gets fresh variables, so every button captures
                        // its own server and user.
                        listItem.OnClick.AddListener(() =>
                        {
                            _selectedServerUserPair = (serverUrl, user);
                        });
                    }
                }

                // The grid is laid out again before the scrolling collection refreshes its
                // content.
                _scrollingObjectRoot.UpdateCollection();
                _scrollingObjectCollection.UpdateContent();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Scrolls the list by the given number of tiers.
        /// </summary>
        public void ScrollByTier(int amount)
        {
            _scrollingObjectCollection.MoveByTiers(amount);
        }

        public async void OnSubmitClicked()
        {
            try
            {
                // Until a button is clicked, both fields are null, and submit does nothing.
                if (_selectedServerUserPair.serverUrl != null &&
                    _selectedServerUserPair.userName != null)
                {
                    Debug.Log($"{nameof(OmniverseLoginList)}: submit clicked, selected index: {_selectedServerUserPair}");
                    var connector = _connector.Value;

                    var (serverUrl, userName) = _selectedServerUserPair;
                    // The password is fetched before the connector is changed, so a failed lookup
                    // leaves the connector as it was.
                    string password = await connector.RetrievePasswordAsync(serverUrl, userName);
                    connector.ServerUrl = serverUrl;
                    connector.Client.Credentials = new CalriNia.Omniverse.Credentials
                    {
                        UserName = userName,
                        Password = password
                    };
                    // The reconnect uses the credentials set just before it.
                    connector.Client.Reconnect(serverUrl);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
