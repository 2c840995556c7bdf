/*
 * Shows saved Omniverse logins in a scrollable list and connects with the one the user picks.
 * OmniverseListItem renders one user and server pair and forwards its delete and login clicks
 * through the OmniverseListItemActionContainer callbacks. OmniverseLoginListUI loads the saved
 * users per server in Start, flattens them into OmniverseListItemData, and feeds them to the list.
 * Selecting an item fetches the stored password, sets the connector's credentials and reconnects.
 * The connector's status events then switch between the list, an in-progress text, and a failed
 * text shown for two seconds.
 */
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using CalriNia.Omniverse;
using CalriNia.Ares.Pro.Omniverse;
using Sirenix.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Zenject;


namespace CalriNia.ARES.Systems.OmniverseUi
{
    public class OmniverseListItem : CalriNiaGUIElement, IListItem
    {
        [SerializeField]
        private TMP_Text _listItemName;
        [SerializeField]
        private CalriNiaAction _deleteButton;
        [SerializeField]
        private CalriNiaAction _loginButton;

        /// <summary>
        /// Set through ListItemActionContainer. Its callbacks are what the row's buttons invoke.
        /// </summary>
        private OmniverseListItemActionContainer _actions;
        private bool _isEnabled;
        private bool _isEmpty;
        private float _relativeBackgroundHeight;
        private OmniverseListItemData _value;
        public bool IsMergeButtonActive { get; set; }
        public object Value
        {
            get => _value;
            set
            {
                // The as cast stores null for any other type. UpdateItem then returns early and
                // the previous text stays.
                _value = value as OmniverseListItemData;
                UpdateItem();
            }
        }

        public CalriNiaScrollableListActionsContainer ListItemActionContainer
        {
            get => _actions;
            // The explicit cast throws InvalidCastException for any other container type.
            set => _actions = (OmniverseListItemActionContainer)value;
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                // Only the delete button follows this state. The login button is left as it is.
                _deleteButton.SetEnabledState(value);
            }
        }

        public bool IsEmpty
        {
            get => _isEmpty;
            set => SetIsEmpty(value);
        }

        /// <summary>
        /// Requires this transform to be a RectTransform. Otherwise the as cast yields null and
        /// reading sizeDelta throws.
        /// </summary>
        public Vector2 Scale => (transform as RectTransform).sizeDelta;

        public bool IsDestroyed { get; private set; }

        public void Destroy()
        {
            // Set before destruction so callers can tell this row is gone. Unity's Destroy
            // completes at the end of the frame.
            IsDestroyed = true;
            // The call with an argument resolves to UnityEngine.Object.Destroy, not this
            // parameterless method, so it does not recurse.
            Destroy(gameObject);
        }

        public void RefreshScale()
        { }

        public void ShowItem(bool value)
        {
            gameObject.SetActive(value);
        }

        public void UpdateItem()
        {
            if (Value == null)
                return;

            if (_listItemName)
            {
                // Shows the user name and server on two lines, separated by a line break with a
                // space on each side.
                _listItemName.text = _value.UserName + " \n " + _value.ServerUrl;
            }
        }

        /// <summary>
        /// Either button may be unassigned, and a missing one is simply not wired.
        /// </summary>
        private void Awake()
        {
            if (_deleteButton)
            {
                _deleteButton.SetAction(DeleteButton_Clicked);
            }
            if (_loginButton)
            {
                _loginButton.SetAction(LoginButton_Clicked);
            }
        }

        private void DeleteButton_Clicked()
        {
            // The row is hidden at once, before the delete callback runs. It is not destroyed
            // here.
            ShowItem(false);
            _actions.DeletedListItem?.Invoke(this);
        }

        private void LoginButton_Clicked()
        {
           _actions.SelectListItem?.Invoke(this);
        }

        private void SetIsEmpty(bool value)
        {
            _isEmpty = value;
        }
    }

    /// <summary>
    /// Instances are created by OmniverseLoginListUI.InitScrollList, which fills both callbacks.
    /// </summary>
    public class OmniverseListItemActionContainer : CalriNiaScrollableListActionsContainer
    {
        public Action<OmniverseListItem> DeletedListItem;
        public Action<OmniverseListItem> SelectListItem;
    }

    public class OmniverseListItemData
    {
        public string UserName { get; set; }
        public string ServerUrl { get; set; }

        public OmniverseListItemData(string userName, string serverUrl)
        {
            UserName = userName;
            ServerUrl = serverUrl;
        }
    }

    /// <summary>
    /// Panel that lists saved credentials. Its close button hides it and shows _loginPanel again.
    /// </summary>
    public class OmniverseLoginListUI : MonoBehaviour
    {
        [SerializeField]
        private CalriNiaAction _closePanelButton;

        [SerializeField]
        private AresScrollableList _credentialScrollList;

        /// <summary>
        /// LazyInject resolves the connector on the first read of Value, and _omniverseConnector
        /// goes through Value on every access.
        /// </summary>
        [Inject]
        private LazyInject<OmniverseConnector> _connector;

        private OmniverseConnector _omniverseConnector => _connector.Value;

        [SerializeField] private GameObject _loginFailedText;
        [SerializeField] private GameObject _loggingInProgressText;

        [SerializeField] private GameObject _loginPanel;

        /// <summary>
        /// Called once, from Start, and paired with UnsubscribeEvents in OnDestroy.
        /// </summary>
        private void SubscribeEvents()
        {
            _omniverseConnector.ConnectionStatusChanged += Connector_ConnectionStatusChanged;
        }

        private void UnsubscribeEvents()
        {
            _omniverseConnector.ConnectionStatusChanged -= Connector_ConnectionStatusChanged;
        }

        private void Connector_ConnectionStatusChanged(string url, ConnectionStatus status)
        {
            // activeSelf checks only this object's own flag. Events arriving while the panel is
            // switched off change nothing.
            if (!gameObject.activeSelf)
            {
                return;
            }

            // Connected shows the list. Connecting shows the progress text and hides the list.
            // AuthFailed and ConnectError hide the progress text and run the failed-text sequence.
            // Other statuses are ignored.
            switch (status)
            {
                case ConnectionStatus.Connected:
                    _credentialScrollList.gameObject.SetActive(true);
                    _loggingInProgressText.SetActive(false);
                    break;
                case ConnectionStatus.Connecting:
                    _loggingInProgressText.SetActive(true);
                    _credentialScrollList.gameObject.SetActive(false);

                    break;
                case ConnectionStatus.AuthFailed:
                    Debug.Log("Omniverse: If we used saved credentials, delete them because they trash");
                    _loggingInProgressText.SetActive(false);
                    StartCoroutine(ShowLoginFailedText());
                    break;
                case ConnectionStatus.ConnectError:
                    _loggingInProgressText.SetActive(false);
                    StartCoroutine(ShowLoginFailedText());
                    break;
            }
        }

        private IEnumerator ShowLoginFailedText()
        {
            _loginFailedText.SetActive(true);
            // Waits in real time, so the two seconds are unaffected by Time.timeScale.
            yield return new WaitForSecondsRealtime(2);
            _loginFailedText.SetActive(false);
            // The list is restored only after the failed text is hidden.
            _credentialScrollList.gameObject.SetActive(true);
        }

        /// <summary>
        /// Wiring and subscribing happen before the await, so status events are handled even while
        /// saved users load. The list fills only after the await completes.
        /// </summary>
        private async void Start()
        {
            _closePanelButton.SetAction(CloseButton_Clicked);

            SubscribeEvents();

            // Keyed by server, each with its user names. For example, one server with two saved
            // users yields two items, each pairing a user with that server.
            var usersPerServer = await _omniverseConnector.GetAllSavedUsersPerServerAsync();

            List<OmniverseListItemData> dataItems = new List<OmniverseListItemData>();

            foreach (var serverUsers in usersPerServer)
            {
                string server = serverUsers.Key;
                
                foreach (var user in serverUsers.Value)
                {
                    // The constructor takes the user first and the server second.
                    OmniverseListItemData listItemData = new OmniverseListItemData(user, server);
                    dataItems.Add(listItemData);
                }
            }

            // The action container must be set before items are shown, so the rows' buttons have
            // callbacks to invoke.
            InitScrollList();
            UpdateScrollList(dataItems);
        }

        private void CloseButton_Clicked()
        {
            _loginPanel.SetActive(true);
            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            UnsubscribeEvents();
        }

        private void InitScrollList()
        {
            _credentialScrollList.ListItemActionContainer = new OmniverseListItemActionContainer
            {
                DeletedListItem = ScrollableList_DeleteItem,
                SelectListItem = ScrollableList_SelectItem
            };

            // Initializes the list with an empty item list, using the list's TargetItemCount.
            _credentialScrollList.UpdateListItems(new List<object>(), 0, _credentialScrollList.TargetItemCount);
        }

        private void UpdateScrollList(List<OmniverseListItemData> listDatas)
        {
            // Sirenix's IsNullOrEmpty. When no credentials are saved, the list keeps its initial
            // empty state.
            if (listDatas.IsNullOrEmpty())
                return;

            // UpdateListItems takes a List<object>, so each item is cast into a new list.
            var items = listDatas.ConvertAll(item => (object)item);

            _credentialScrollList.UpdateListItems(items, 0, items.Count);
        }

        private async void ScrollableList_SelectItem(OmniverseListItem listItem)
        {
            var listItemData = listItem.Value as OmniverseListItemData;

            if (listItemData == null)
            {
                Debug.LogWarning("Omniverse list item data is empty");
                return;
            }

            string serverUrl = listItemData.ServerUrl;
            string userName = listItemData.UserName;

            // The password is looked up for the exact server and user pair that the row shows.
            var password = await _omniverseConnector.RetrievePasswordAsync(serverUrl, userName);

            // Server URL and credentials are set before the reconnect below, which uses them.
            _omniverseConnector.ServerUrl = serverUrl;
            _omniverseConnector.Client.Credentials = new Credentials
            {
                UserName = userName,
                Password = password
            };
            
            // The progress text is shown immediately, without waiting for a Connecting status
            // event.
            _loggingInProgressText.SetActive(true);
            _credentialScrollList.gameObject.SetActive(false);

            // Signs out of this URL before calling Reconnect on it with the credentials just set.
            _omniverseConnector.Client.SignOut(serverUrl);
            _omniverseConnector.Client.Reconnect(serverUrl);
        }

        private void ScrollableList_DeleteItem(OmniverseListItem listItem)
        {
            var listItemData = listItem.Value as OmniverseListItemData;

            // The call is not awaited, so this handler returns before deletion completes. If the
            // row holds no data, null user and server are passed. The row itself was already
            // hidden by its own click handler.
            _connector.Value.DeleteCredentialsAsync(listItemData?.UserName, listItemData?.ServerUrl);
        }

        private void OnEnable()
        {
            // Re-shows the list each time the panel is enabled. Unity stops coroutines when an
            // object is disabled, so ShowLoginFailedText may not have restored the list.
            _credentialScrollList.gameObject.SetActive(true);
        }

        void OnDisable()
        {

        }
    }
}
