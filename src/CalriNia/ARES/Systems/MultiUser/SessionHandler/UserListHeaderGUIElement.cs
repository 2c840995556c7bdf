/*
 * Header row for one user: the session host or the local client. SetUser stores the user and flags
 * and rebuilds the row on every call. The row is shown only when a user is present and either the
 * row is configured to show its own user or it is flagged as self-host. The self-host branch wires
 * the leave button to a confirm/cancel step that finally calls the LeaveSession action. The other
 * branch wires mute and unmute to the actions but leaves both buttons hidden.
 */
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using CalriNia.Services.MultiUser;
using TMPro;
using UnityEngine;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    public class UserListHeaderGUIElement : CalriNiaGUIElement
    {
        [SerializeField] private bool _showIfOwnUser;
        [SerializeField] private TMP_Text _userName;
        [SerializeField] private GameObject _leaveSession;
        [SerializeField] private GameObject _muteUser;
        [SerializeField] private GameObject _unmuteUser;
        [SerializeField] private GameObject _disconnectConfirmationContainer;
        [SerializeField] private CalriNiaAction _confirmDisconnectButton;
        [SerializeField] private CalriNiaAction _cancelDisconnectButton;

        private CalriNiaAction _muteUserAction;
        private CalriNiaAction _unmuteUserAction;
        private CalriNiaAction _leaveSessionAction;
        private UserGUIActions _actions;
        private User _sessionUser;
        private bool _isSelfHost;
        private bool _isLocalSession;

        /// <summary>
        /// Can be called repeatedly; every call replaces the stored state and rebuilds the row from
        /// scratch.
        /// </summary>
        public void SetUser(UserGUIActions actions, User user, bool isSelfHost, bool isLocalSession = false)
        {
            _actions = actions;
            _sessionUser = user;
            _isSelfHost = isSelfHost;
            _isLocalSession = isLocalSession;
            InitializeActions();
        }

        private void InitializeActions()
        {
            // A null user always hides the row. A non-null user is hidden only when both
            // _showIfOwnUser and the self-host flag are false.
            if ((!_showIfOwnUser && !_isSelfHost) || _sessionUser == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
            // This also sets the leave button active, so the branch below must run afterwards to
            // give it its final visibility.
            ShowDisconnectContainer(false);
            _userName.text = _sessionUser.GetUserName();
            if (_isSelfHost)
            {
                // The leave action is looked up again on each rebuild rather than cached once.
                _leaveSessionAction = _leaveSession.GetComponentInChildren<CalriNiaAction>();
                _leaveSession.SetActive(!_isLocalSession); //host can't leave local sessions.
                _leaveSessionAction.SetAction(LeaveSession);
                _muteUser.SetActive(false);
                _unmuteUser.SetActive(false);
                return;
            }

            _leaveSession.SetActive(false);
            _muteUserAction = _muteUser.GetComponentInChildren<CalriNiaAction>();
            _unmuteUserAction = _unmuteUser.GetComponentInChildren<CalriNiaAction>();
            _muteUserAction.SetAction(MuteUser);
            _unmuteUserAction.SetAction(UnmuteUser);
            // Mute and unmute are wired but hidden, and nothing in this class shows them again.
            _muteUser.SetActive(false);
            _unmuteUser.SetActive(false);
        }

        private void LeaveSession()
        {
            ShowDisconnectContainer(true);
        }

        /// <summary>
        /// The confirmation container and the leave button are mutually exclusive. Confirm and
        /// cancel are bound only when the container opens.
        /// </summary>
        private void ShowDisconnectContainer(bool value)
        {
            _disconnectConfirmationContainer.gameObject.SetActive(value);
            _leaveSession.SetActive(!value);
            if (value)
            {
                _confirmDisconnectButton.SetAction(LeaveSessionButton_Confirmed);
                _cancelDisconnectButton.SetAction(CancelLeaveSessionButton_Cancelled);
            }
        }
        
        private void LeaveSessionButton_Confirmed()
        {
            // Confirming forwards to the action without closing the confirmation container.
            _actions.LeaveSession?.Invoke();
        }

        private void CancelLeaveSessionButton_Cancelled()
        {
            ShowDisconnectContainer(false);
        }

        private void UnmuteUser()
        {
            _actions.UnmuteUser?.Invoke(_sessionUser);
        }

        private void MuteUser()
        {
            _actions.MuteUser?.Invoke(_sessionUser);
        }
    }
}
