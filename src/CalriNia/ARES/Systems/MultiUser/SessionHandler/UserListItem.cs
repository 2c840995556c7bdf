/*
 * Recycled row of the scrollable user list. Assigning Value casts the object to a User and calls
 * UpdateItem. UpdateItem rebinds every button, shows the request (accept/deny) area or the
 * active-user area according to the user's accepted flag, and shows the kick button only to the
 * master user. Kicking passes through a confirmation step before the container's KickUser action
 * runs. The mute and unmute buttons both go through the container's MuteUser with a true or false
 * flag.
 */
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using CalriNia.Services.MultiUser;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using UnityEngine;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    [RequireComponent(typeof(RectTransform))]
    public class UserListItem : CalriNiaGUIElement, IListItem
    {
        /// <summary>
        /// Objects switched by ShowItem; destroyed or unassigned entries are skipped by Unity's
        /// bool check.
        /// </summary>
        [SerializeField] private List<GameObject> _itemGameObjects = new List<GameObject>();
        [SerializeField] private Transform _userListBackground;
        [SerializeField] private TMP_Text _userLabel;
        [SerializeField] private CalriNiaAction _kickUserButton;
        [SerializeField] private CalriNiaAction _muteUserButton;
        [SerializeField] private CalriNiaAction _unmuteUserButton;
        [SerializeField] private CalriNiaAction _acceptUserButton;
        [SerializeField] private CalriNiaAction _declineUserButton;
        [SerializeField] private GameObject _requestContainer;
        [SerializeField] private GameObject _activeUserContainer;
        [SerializeField] private CalriNiaAction _confirmedKickButton;
        [SerializeField] private CalriNiaAction _canceledKickButton;
        [SerializeField] private GameObject _kickConfirmationContainer;
        
        private bool _isEnabled;
        private Interactable[] _interactables;
        private UserListActionContainer _actions;
        private User _sessionUser;

        /// <summary>
        /// The setter goes through SetEnabled, which does nothing when the value is unchanged.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetEnabled(value); }
        }

        public bool IsEmpty { get; set; }
        GameObject IListItem.gameObject => base.gameObject;
        /// <summary>
        /// The RequireComponent attribute guarantees a RectTransform, so this cast has a target.
        /// </summary>
        public Vector2 Scale => (transform as RectTransform).sizeDelta;

        public object Value
        {
            get { return _sessionUser; }
            set
            {
                // A non-User value throws on the cast. Null is accepted and leaves the row
                // unchanged apart from clearing the stored user.
                User user = (User)value;
                SetUser(user);
            }
        }

        public bool IsDestroyed { get; private set; }
        public bool IsMergeButtonActive { get; set; }

        public CalriNiaScrollableListActionsContainer ListItemActionContainer
        {
            // A container of any other type is stored as null, and UpdateItem then fails when it
            // calls IsMasterUser.
            set { _actions = value as UserListActionContainer; }
            get { return _actions; }
        }

        private void SetEnabled(bool value)
        {
            if (value == _isEnabled)
            {
                return;
            }

            _isEnabled = value;
            foreach (Interactable interactable in AllInteractables())
            {
                interactable.IsEnabled = value;
            }
        }

        private void SetUser(User user)
        {
            _sessionUser = user;
            UpdateItem();
        }

        /// <summary>
        /// Cached on the first call, so Interactables added as children later are not enabled or
        /// disabled.
        /// </summary>
        private Interactable[] AllInteractables()
        {
            if (_interactables == null)
            {
                _interactables = GetComponentsInChildren<Interactable>();
            }

            return _interactables;
        }

        public void ShowItem(bool value)
        {
            foreach (GameObject itemGameObject in _itemGameObjects)
            {
                if (itemGameObject)
                {
                    itemGameObject.SetActive(value);
                }
            }

            UpdateItem();
        }

        /// <summary>
        /// Only sets the flag; the GameObject itself is not destroyed here.
        /// </summary>
        public void Destroy()
        {
            IsDestroyed = true;
        }

        public void RefreshScale()
        {
        }

        /// <summary>
        /// Returns early without a user. Otherwise every call rebinds all button actions, so a
        /// recycled row never keeps callbacks from an earlier user.
        /// </summary>
        public void UpdateItem()
        {
            if (_sessionUser == null)
            {
                return;
            }

            // Also makes the kick button active, which the visibility set by the master check
            // below then overrides.
            ShowKickConfirmation(false);
            string userName = _sessionUser.GetUserName();
            _userLabel.text = userName;
            bool isAcceptedUser = _sessionUser.IsAccepted;
            // Invoked without a null check, so the container must provide IsMasterUser.
            bool isMasterUser = _actions.IsMasterUser.Invoke();

            _acceptUserButton.SetAction(AcceptUser);
            _declineUserButton.SetAction(DenyUser);
           
            _confirmedKickButton.SetAction(ConfirmKickUser);
            _canceledKickButton.SetAction(CancelKickUser);
            _kickUserButton.SetAction(KickUser);
            _kickUserButton.gameObject.SetActive(isMasterUser);
           
            _activeUserContainer.SetActive(isAcceptedUser);
            // For example, a user who hasn't been accepted yet gets the accept/deny area and no
            // mute controls.
            _requestContainer.SetActive(!isAcceptedUser);
            _muteUserButton.SetAction(MuteUser);
            _unmuteUserButton.SetAction(UnmuteUser);
            _kickConfirmationContainer.SetActive(false);
        }

        private void KickUser()
        {
            ShowKickConfirmation(true);
        }

        private void ShowKickConfirmation(bool value)
        {
            _kickConfirmationContainer.SetActive(value);
            _kickUserButton.gameObject.SetActive(!value);
        }

        private void CancelKickUser()
        {
            ShowKickConfirmation(false);
        }

        private void ConfirmKickUser()
        {
            // The confirmation closes before the kick action runs.
            ShowKickConfirmation(false);
            _actions.KickUser?.Invoke(_sessionUser);
        }

        private void MuteUser()
        {
            _actions.MuteUser?.Invoke(_sessionUser, true);
        }

        private void UnmuteUser()
        {
            _actions.MuteUser?.Invoke(_sessionUser, false);
        }

        private void DenyUser()
        {
            _actions.DenyUser?.Invoke(_sessionUser);
        }

        private void AcceptUser()
        {
            _actions.AcceptUser?.Invoke(_sessionUser);
        }
    }
}
