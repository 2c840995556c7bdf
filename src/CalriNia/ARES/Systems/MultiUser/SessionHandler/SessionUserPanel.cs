/*
 * Builds the session user panel from the multi-user service's user registry and model. It shows a
 * host header, a client header and a scrollable list of the other users. Button and list-item
 * callbacks are wired once in Initialize. Each callback forwards to the matching UserGUIActions
 * delegate, except closing the session, which calls the service directly. A controller drives the
 * panel from outside through the public methods: user list refresh, pending join request start and
 * end, session ID, QR path, IP addresses and the auto-accept toggle. The pending-request view and
 * the user list are never visible at the same time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.UserInterface;
using CalriNia.Services.MultiUser;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using Application = CalriNia.VeldeLin.Core.Application.CalnoDex;
using Debug = UnityEngine.Debug;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    public class SessionUserPanel : BaseSessionGuiElement
    {
        [SerializeField] private AresScrollableList _userScrollableList;
        [SerializeField] private GameObject _pendingJoinContainer;
        [SerializeField] private GameObject _userScrollableListContainer;
        [SerializeField] private CalriNiaAction _pendingSessionCancelAction;

        [SerializeField] private UserListHeaderGUIElement _hostUserGUIElement;
        [SerializeField] private UserListHeaderGUIElement _clientUserGUIElement;

        [SerializeField] private CalriNiaAction _closeSessionButton;
        [SerializeField] private CalriNiaAction _confirmCloseSessionButton;
        [SerializeField] private CalriNiaAction _cancelCloseSessionButton;
        [SerializeField] private GameObject _confirmCloseSessionContainer;

        [SerializeField] private TMP_Text _sessionLabelText;
        [SerializeField] private TMP_Text _sessionIDText;
        [SerializeField] private TMP_Text _sessionQrFilePathLabel;
        [SerializeField] private TMP_Text _sessionQrFilePath;
        [SerializeField] private TMP_Text _pendingRequestText;
        [SerializeField] private LocalizedString _defaultString;
        [SerializeField] private LocalizedString _pendingString;

        [SerializeField] private GameObject _autoAcceptJoinRequestToggleContainer;
        [SerializeField] private GameObject _ipDropDownContainer;
        
        /// <summary>
        /// Windows-style relative prefix that GetFormattedShortQrPath combines into the QR folder
        /// path shown to the user.
        /// </summary>
        private const string RELATIVE_3DOBJECTS_START = @"..\3D Objects\";

        private MultiUserService _multiUserService;
        private CanvasRegularDropDown _ipDropDown;
        private CalriNiaAction _autoAcceptToggleAction;
        /// <summary>
        /// Snapshot of the non-local users shown in the scrollable list. It starts empty and is
        /// replaced on each UpdateUserList.
        /// </summary>
        private List<User> _currentUsers = new List<User>();
        private int _currentContentIndex;
        private UserRegistry _userRegistry => _multiUserService.UserRegistry;
        private MultiUserModel _multiUserModel => _multiUserService.MultiUserModel;
        /// <summary>
        /// GuiActions must be a UserGUIActions. Otherwise this is null, and every Gui_ forwarder
        /// that dereferences it throws.
        /// </summary>
        private UserGUIActions _userActions => GuiActions as UserGUIActions;
        
        /// <summary>
        /// Order matters here: the service and child components are resolved before any handler
        /// uses them, and every callback is wired before the first list update. The list update at
        /// the end runs on the still-empty _currentUsers, so it clears the list.
        /// </summary>
        protected override void Initialize()
        {
            _multiUserService = Application.GetService<ICalriNiaMultiUserService>() as MultiUserService;
            _autoAcceptToggleAction = _autoAcceptJoinRequestToggleContainer.GetComponentInChildren<CalriNiaAction>();
            _ipDropDown = _ipDropDownContainer.GetComponentInChildren<CanvasRegularDropDown>();
            // Starts with the user list visible and the pending-join view hidden.
            SetPendingJoinRequest(false);
            _pendingSessionCancelAction.SetAction(Gui_CancelPendingSessionRequest);
            _closeSessionButton.SetAction(Gui_CloseSession);
            _confirmCloseSessionButton.SetAction(Gui_ConfirmCloseSession);
            _cancelCloseSessionButton.SetAction(Gui_CancelCloseSession);
            _autoAcceptToggleAction.SetAction(Gui_ToggleAutoAccept);
            _closeSessionButton.gameObject.SetActive(false);
            _confirmCloseSessionContainer.SetActive(false);
            _userScrollableList.ListItemActionContainer = new UserListActionContainer()
            {
                KickUser = Gui_KickUser,
                MuteUser = Gui_MuteUser,
                DenyUser = Gui_DenyUser,
                AcceptUser = Gui_AcceptUser,
                IsMasterUser = Gui_IsMasterUser
            };
            _hostUserGUIElement.gameObject.SetActive(false);
            _clientUserGUIElement.gameObject.SetActive(false);
            EnableQrFileLabel(false);
            // Called with no argument, so the QR path text is cleared.
            UpdateSessionQrPath();
            EnableQrFilePathField(false);
            UpdateUserInfoList();
        }

        private void EnableQrFileLabel(bool isEnabled)
        {
            _sessionQrFilePathLabel.gameObject.SetActive(isEnabled);
        }
        
        public void EnableSessionIdText(bool isEnabled)
        {
            _sessionIDText.gameObject.SetActive(isEnabled);
        }
        
        private void EnableQrFilePathField(bool isEnabled)
        {
            _sessionQrFilePath.gameObject.SetActive(isEnabled);
        }

        public void UpdatePendingRequestEnded()
        {
            AddLocaIDToLocalizedContent(_pendingRequestText.gameObject, _defaultString);
            SetPendingJoinRequest(false);
        }

        public void SetIpAddresses(List<DropDownItemContainer> addresses)
        {
            // Only local sessions with at least one address fill the dropdown. An empty list or a
            // non-local session leaves the previous items in place.
            if (_multiUserModel.IsLocalSession && addresses.Count > 0)
            {
                _ipDropDown.InitializeDropDownItems(addresses, IpDropdown_AddressSelected);
            }
        }

        public void OnRequestPendingStarted(SessionInfo sessionInfo)
        {
            // For example, DisplayName "Lab" with UniqueId "7" yields "Lab-7", passed as the
            // argument of the localized pending string.
            string name = $"{sessionInfo.DisplayName}-{sessionInfo.UniqueId}";
            AddLocaIDToLocalizedContent(_pendingRequestText.gameObject, _pendingString, new string[] { name });
            SetPendingJoinRequest(true);
        }

        /// <summary>
        /// async void, so callers can't await it. The switch to the main thread comes first because
        /// every following step touches Unity objects.
        /// </summary>
        public async void UpdateUserList()
        {
            await UniTask.SwitchToMainThread();
            List<User> users = _userRegistry.GetOtherUsers();
            User hostUser = _userRegistry.HostUser;
            User localUser = _userRegistry.LocalUser;
            // The local user is the host when the registry's host and local entries compare equal.
            bool hostIsLocalUser = localUser == hostUser;
            bool isLocalSession = _multiUserService.IsLocalSession;
            _closeSessionButton.gameObject.SetActive(hostIsLocalUser);
            _hostUserGUIElement.SetUser(_userActions, hostUser, hostIsLocalUser, isLocalSession);
            _autoAcceptToggleAction.SetEnabledState(isLocalSession); // shouldn't be toggleable in server mode.
            if (!isLocalSession)
            {
                // Outside local sessions the auto-accept toggle is shown as on and, per the line
                // above, can't be changed.
                _autoAcceptToggleAction.SetToggledState(true);
            }
            SetScrollbar(isLocalSession, hostIsLocalUser);
            // The IP selection is offered only to a host of a local session.
            _ipDropDownContainer.SetActive(isLocalSession && hostIsLocalUser);
            // The client header gets the inverse flag, so exactly one header treats the local user
            // as its own row. It is passed isLocalSession false, so its leave button is never
            // hidden on that account.
            _clientUserGUIElement.SetUser(_userActions, localUser, !hostIsLocalUser, false);
            // ToList makes a new list, so later changes to the registry's returned list don't
            // alter what the panel holds.
            _currentUsers = users.ToList();
            UpdateUserInfoList();
        }

        /// <summary>
        /// Only the host gets scroll support and a fixed list size: 860x632 in local sessions,
        /// 860x832 otherwise. Non-hosts keep whatever RectScale was set before.
        /// </summary>
        private void SetScrollbar(bool isLocalSession, bool isSelfHost)
        {
            if (!isSelfHost)
            {
                _userScrollableList.ShowScrollSupportWithLessElements = false;
                return;
            }
            
            _userScrollableList.ShowScrollSupportWithLessElements = true;
            _userScrollableList.RectScale = isLocalSession ? new Vector2(860, 632) : new Vector2(860, 832);
        }

        public void UpdateSessionId(string sessionId = "")
        {
            _sessionIDText.text = sessionId;
        }

        public void EnableSessionIdFields(bool isEnabled)
        {
            _sessionLabelText.gameObject.SetActive(isEnabled);
            _sessionIDText.gameObject.SetActive(isEnabled);
        }

        /// <summary>
        /// Any non-empty path is replaced by the fixed display folder, so the actual file name
        /// never appears. An empty or missing argument clears the text.
        /// </summary>
        public void UpdateSessionQrPath(string qrFilePath = "")
        {
            if (!string.IsNullOrEmpty(qrFilePath))
            {
                qrFilePath = GetFormattedShortQrPath(qrFilePath);
            }

            _sessionQrFilePath.text = qrFilePath;
        }

        /// <summary>
        /// The argument is only checked for being empty; the result doesn't otherwise depend on it.
        /// The empty case can't be reached from UpdateSessionQrPath, which filters it out first.
        /// </summary>
        private string GetFormattedShortQrPath(string qrPath)
        {
            if (string.IsNullOrEmpty(qrPath))
            {
                Debug.LogWarning("Invalid qr code file path.");
                return "";
            }

            string shortFilePath = "meeting_qrcodes";
            // On Windows this yields ..\3D Objects\Calrinia Space\meeting_qrcodes\ with a trailing
            // separator.
            return Path.Combine(RELATIVE_3DOBJECTS_START, "Calrinia Space", $"{shortFilePath}\\");
        }

        public void SetAutoAcceptToggle(bool isEnabled)
        {
            // The toggle can be operated only while in a session in Local mode. Its on/off state
            // is set to the given value either way.
            bool disableToggle = !(_multiUserService.IsInSession && _multiUserService.Mode == MultiUserMode.Local);
            _autoAcceptToggleAction.SetToggledState(isEnabled);
            _autoAcceptToggleAction.SetEnabledState(!disableToggle);
        }

        public void ReactivateAutoConnectButton()
        {
            _autoAcceptToggleAction.SetEnabledState(true);
        }

        private void IpDropdown_AddressSelected(int index)
        {
        }

        private void UpdateUserInfoList()
        {
            // convert users to object for ui-elements.
            List<object> usersObject =
                _currentUsers.ConvertAll(new Converter<User, object>(i => i));

            // Keeps the list's current position when it is valid (zero or more); otherwise it
            // restarts at 0.
            int newContext = _userScrollableList.CurrentID >= 0 ? _userScrollableList.CurrentID : 0;
            _userScrollableList.UpdateListItems(usersObject, newContext, usersObject.Count);
        }

        private void SetPendingJoinRequest(bool isEnabled)
        {
            _pendingJoinContainer.SetActive(isEnabled);
            _userScrollableListContainer.SetActive(!isEnabled);
        }

        private void Gui_ToggleAutoAccept()
        {
            _userActions.ToggleAutoAcceptJoinRequests?.Invoke();
            // Disabled right after a press until ReactivateAutoConnectButton, SetAutoAcceptToggle
            // or UpdateUserList enables it again.
            _autoAcceptToggleAction.SetEnabledState(false);
        }

        private void Gui_ConfirmCloseSession()
        {
            _multiUserService.CloseSession();
        }

        /// <summary>
        /// The close button and the cancel button both flip the confirmation container. The first
        /// press opens it and cancel closes it. Confirming calls the service without hiding it.
        /// </summary>
        private void Gui_CloseSession()
        {
            CloseSession();
        }

        private void Gui_CancelCloseSession()
        {
            CloseSession();
        }
        
        private void CloseSession()
        {
            _confirmCloseSessionContainer.SetActive(!_confirmCloseSessionContainer.activeSelf);
        }

        private void Gui_AcceptUser(User info)
        {
            _userActions.AcceptUser?.Invoke(info);
        }

        private void Gui_DenyUser(User info)
        {
            _userActions.DenyUser?.Invoke(info);
        }

        private bool Gui_IsMasterUser()
        {
            // Host status is read from the service directly, not through the IsMasterUser action.
            return _multiUserService.IsHost;
        }

        /// <summary>
        /// The list items report mute and unmute through one callback with a flag, which is split
        /// here into the two separate actions.
        /// </summary>
        private void Gui_MuteUser(User user, bool isMuted)
        {
            if (isMuted)
            {
                _userActions.MuteUser?.Invoke(user);
                return;
            }

            _userActions.UnmuteUser?.Invoke(user);
        }

        private void Gui_KickUser(User user)
        {
            _userActions.KickUser?.Invoke(user);
        }

        private void Gui_CancelPendingSessionRequest()
        {
            // Hides the pending view before notifying, so the user list shows again even if no
            // cancel action is set.
            SetPendingJoinRequest(false);
            _userActions.CancelPendingSessionRequest?.Invoke();
        }

        public void ActivateAutoAcceptToggle(bool isVisible)
        {
            _autoAcceptJoinRequestToggleContainer.gameObject.SetActive(isVisible);
        }

        /// <summary>
        /// Public counterpart that switches the QR label and the path field together.
        /// </summary>
        public void EnableQrPathField(bool isEnabled)
        {
            _sessionQrFilePathLabel.gameObject.SetActive(isEnabled);
            _sessionQrFilePath.gameObject.SetActive(isEnabled);
        }
    }
}
