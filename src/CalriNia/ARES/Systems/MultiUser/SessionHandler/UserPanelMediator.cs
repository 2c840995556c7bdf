/*
 * Connects the multi-user service to the user panel. SetBaseSessionGUIActions hands the panel
 * delegates for kicking, accepting, denying and muting users and for the session commands.
 * OnAllServicesRegistered subscribes to the service's session events and to settings saves. Most
 * events end by asking the active UserPanelController to rebuild its user list, and join failures,
 * disconnects and departed clients also raise acknowledgement notifications. The auto-accept
 * option lives in the MultiUser settings category: it is read when the panel is activated and when
 * a join request arrives, and it is flipped and saved from the panel toggle.
 */
using Cysharp.Threading.Tasks;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Definitions.NotificationService;
using CalriNia.Services.ApplicationSettingsProvider;
using CalriNia.Services.MultiUser;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    public partial class UserPanelMediator : BaseSessionPanelMediator<UserGUIActions, UserPanelGUIContainer, IUserPanelController>
    {
        /// <summary>
        /// Used to save the auto-accept setting; its category-saved event is also handled below.
        /// </summary>
        [SerializeField] private SettingsIOMediator _settingsIOMediator;
        [SerializeField] private ARESAcknowledgementNotificationContainer _sessionJoinFailedNotification;
        [SerializeField] private ARESAcknowledgementNotificationContainer _disconnectedFromSessionNotification;
        [SerializeField] private ARESAcknowledgementNotificationContainer _otherClientDisconnectedFromSessionNotification;

        protected override MultiUserMode MultiUserMode => MultiUserService.Mode;
        private ICalnoDexSettingsProvider _settingsProvider => CalnoDex.ApplicationSettingsProvider;
        private ICalriNiaNotificationService _notificationService => CalnoDex.NotificationService;

        /// <summary>
        /// Guards _hasNotifiedSessionLeft so that a disconnect and a session close arriving
        /// together produce a single notification.
        /// </summary>
        private readonly object _sessionLeftLock = new();
        /// <summary>
        /// Set once the disconnect notification is handled, and cleared again when a session is
        /// created or joined.
        /// </summary>
        private bool _hasNotifiedSessionLeft;

        /// <summary>
        /// Null when no controller is active or the active one is not a UserPanelController, which
        /// is why most calls use the null-conditional operator.
        /// </summary>
        public UserPanelController SessionPanelController => ActiveController as UserPanelController;

        protected override UserGUIActions SetBaseSessionGUIActions()
        {
            return new UserGUIActions()
            {
                KickUser = Gui_KickUser,
                AcceptUser = Gui_AcceptUser,
                DenyUser = Gui_DenyUser,
                IsMasterUser = Gui_IsMasterUser,
                IsLocalSession = Gui_IsLocalSession,
                LeaveSession = Gui_LeaveSession,
                CloseSession = Gui_CloseSession,
                MuteUser = Gui_MuteUser,
                UnmuteUser = Gui_UnmuteUser,
                CancelPendingSessionRequest = Gui_CancelPendingSessionRequest,
                GetConnectionStateMaterial = Gui_GetConnectionStateMaterial,
                GetConnectionStateLocaID = Gui_GetConnectionStateLocaId,
                ToggleAutoAcceptJoinRequests = Gui_ChangeAutoAcceptJoinRequests
            };
        }

        /// <summary>
        /// The isActive argument is not read, so every call refreshes both the user list and the
        /// auto-accept toggle.
        /// </summary>
        protected override void SetPanelActive(bool isActive)
        {
            UpdateUserList();
            InitializeAutoAcceptJoinRequestToggle();
        }

        private void UpdateUserList()
        {
            SessionPanelController?.UpdateUserList();
        }

        /// <summary>
        /// Runs the base registration first. Each subscription here is added on every call, so a
        /// second call would make every event handled twice.
        /// </summary>
        protected override void OnAllServicesRegistered(CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            base.OnAllServicesRegistered(eventArgs);

            MultiUserService.SessionCreated += MultiUserService_SessionCreated;
            MultiUserService.JoinSessionFailed += MultiUserService_JoinSessionFailed;
            MultiUserService.SessionJoined += MultiUserService_SessionJoined;
            MultiUserService.ReceivedJoinSessionRequest += MultiUserService_ReceivedJoinSessionRequest;
            MultiUserService.LostConnectionOnPendingJoinRequest += MultiUserService_LostConnectionOnPendingJoinRequest;
            MultiUserService.JoinRequestPending += MultiUserService_JoinRequestPending;
            MultiUserService.ClientJoinedSession += MultiUserService_OtherClientJoinedSession;
            MultiUserService.ClientDisplayNameChanged += MultiUserService_OtherClientDisplayNameChanged;
            MultiUserService.ReceivedUserState += MultiUserService_ReceivedUserState;
            MultiUserService.LocalIpAddressesUpdated += MultiUserService_LocalIpAddressesUpdated;
            _settingsIOMediator.SettingsCategorySavedForUserType += SettingsMediator_CategorySavedForUserType;
            _sessionJoinFailedNotification.AssignCallbacksToButtons(JoiningSessionFailedNotification_Ok);
            MultiUserService.DisconnectedFromSession += MultiUserService_DisconnectedFromSession;
            MultiUserService.SessionClosed += MultiUserService_SessionClosed;
            MultiUserService.ClientLeftSession += MultiUserService_ClientLeftSession;
            _disconnectedFromSessionNotification.AssignCallbacksToButtons(DisconnectedNotification_Ok);
            _otherClientDisconnectedFromSessionNotification.AssignCallbacksToButtons(OtherClientDisconnectedNotification_Ok);
        }

        private void MultiUserService_ClientLeftSession(User user)
        {
            NotifyUserWhenClientLeft(user);
            UpdateUserList();
        }

        private void MultiUserService_DisconnectedFromSession()
        {
            NotifyUserWhenDisconnected();
            UpdateUserList();
        }

        private void NotifyUserWhenClientLeft(User user)
        {
            MultiUserService.DebugLog("User Panel: notification, client left");
            // The user's name goes into the body even when the notification is suppressed below.
            _otherClientDisconnectedFromSessionNotification.DynamicBodyParameters = new[] { user.DisplayName };
            // No notice is shown while the service is shut down or closing the session.
            if (!MultiUserService.IsShutDown && !MultiUserService.IsClosingSession)
            {
                _notificationService.CreateNotification(_otherClientDisconnectedFromSessionNotification);
            }
        }

        private void NotifyUserWhenDisconnected()
        {
            // Both the disconnect and the session-closed events route here, and the flag lets only
            // the first of them notify until a new session starts.
            lock (_sessionLeftLock)
            {
                if (_hasNotifiedSessionLeft)
                {
                    return;
                }

                _hasNotifiedSessionLeft = true;

                // The flag is set even when the service is shut down, so a later event in the same
                // session stays silent.
                if (_notificationService != null && !MultiUserService.IsShutDown)
                {
                    _notificationService.CreateNotification(_disconnectedFromSessionNotification);
                }
            }
        }

        private void JoiningSessionFailedNotification_Ok() { }
        private void DisconnectedNotification_Ok()
        {
            // Clears the closing flag that suppresses client-left notices in
            // NotifyUserWhenClientLeft.
            MultiUserService.MultiUserModel.IsClosingSession = false;
        }
        private void OtherClientDisconnectedNotification_Ok()
        {
            MultiUserService.DebugLog("other client disconnection confirmed");
        }

        private void MultiUserService_JoinRequestPending(SessionInfo sessionInfo)
        {
            SessionPanelController?.UpdatePendingRequestStarted(sessionInfo);
        }

        private void MultiUserService_ReceivedUserState()
        {
            UpdateUserList();
        }

        private void MultiUserService_OtherClientDisplayNameChanged(User user)
        {
            UpdateUserList();
        }

        private void MultiUserService_SessionClosed()
        {
            NotifyUserWhenDisconnected();
            UpdateUserList();
        }

        /// <summary>
        /// Resets the notification flag so that a disconnect from this new session is announced
        /// again.
        /// </summary>
        private void MultiUserService_SessionCreated(SessionInfo sessionInfo)
        {
            _hasNotifiedSessionLeft = false;
            SessionPanelController?.UpdateSessionId(sessionInfo.UniqueId);
            UpdateUserList();
            if (MultiUserService.IsLocalSession)
            {
                // Only local sessions get the IP address list.
                UpdateLocalIpAddresses();
            }
        }

        private void UpdateLocalIpAddresses()
        {
            List<SerializedIpAddress> currentAddresses = MultiUserModel.LocalIpAddresses.Select(addr => (SerializedIpAddress)addr).ToList();
            SessionPanelController?.SetIpAddresses(currentAddresses);
        }

        /// <summary>
        /// The event argument is ignored; the addresses are re-read from MultiUserModel, as in
        /// UpdateLocalIpAddresses.
        /// </summary>
        private void MultiUserService_LocalIpAddressesUpdated(List<SerializedIpAddress> localAddresses)
        {
            List<SerializedIpAddress> currentAddresses = MultiUserModel.LocalIpAddresses.Select(addr => (SerializedIpAddress)addr).ToList();
            SessionPanelController?.SetIpAddresses(currentAddresses);
        }

        private void MultiUserService_OtherClientJoinedSession(User user)
        {
            UpdateUserList();
        }
        private async void MultiUserService_ReceivedJoinSessionRequest(SessionJoinRequest joinRequest)
        {
            // Continues on the main thread, because the handler touches settings and the panel.
            await UniTask.SwitchToMainThread();
            // Accepts automatically only when the MultiUser setting exists and is true. Otherwise
            // the request is left for Gui_AcceptUser or Gui_DenyUser.
            if (TryGetSettingsForAutoAcceptJoinRequest(out _, out var isAutoAccept))
            {
                if (isAutoAccept)
                {
                    await joinRequest.Accept();
                }
            }
            UpdateUserList();
        }

        private void MultiUserService_LostConnectionOnPendingJoinRequest()
        {
            UpdateUserList();
        }

        private void MultiUserService_SessionJoined(SessionInfo sessionInfo)
        {
            // Like SessionCreated, re-arms the disconnect notification, and it also ends the
            // pending request display.
            _hasNotifiedSessionLeft = false;
            SessionPanelController?.UpdateSessionId(sessionInfo.UniqueId);
            SessionPanelController?.UpdatePendingRequestEnded();
        }

        private void MultiUserService_JoinSessionFailed(SessionJoinResponseType responseType)
        {
            // Only timeouts, missing unique IDs and rejections notify; any other response type
            // ends the pending state silently.
            if (responseType is SessionJoinResponseType.TimedOut or SessionJoinResponseType.NoUniqueIdGenerated or SessionJoinResponseType.Rejected)
            {
                _notificationService.CreateNotification(_sessionJoinFailedNotification);
            }
            SessionPanelController?.UpdatePendingRequestEnded();
            UpdateUserList();
        }

        private void SettingsMediator_CategorySavedForUserType(ICategorySettingsContainer container, SettingsSavedFileType saveType)
        {
            // Only a user-level save of the MultiUser category reactivates the auto-connect
            // button.
            if (container.Category == "MultiUser" && saveType == SettingsSavedFileType.USER)
            {
                SessionPanelController?.ReactivateAutoConnectButton();
            }
        }

        private void InitializeAutoAcceptJoinRequestToggle()
        {
            if (TryGetSettingsForAutoAcceptJoinRequest(out _, out var isAutoAccept))
            {
                SetAutoAcceptToggle(isAutoAccept);
            }
        }

        private bool TryGetSettingsForAutoAcceptJoinRequest(out ICategorySettingsContainer multiUserSettingsContainer, out bool isAutoAcceptJoinRequest)
        {
            // Both outputs start as null and false, so a missing container or value reports false
            // with auto-accept off.
            multiUserSettingsContainer = null;
            isAutoAcceptJoinRequest = false;

            if (!_settingsProvider.TryGetContainer("MultiUser", out multiUserSettingsContainer))
            {
                return false;
            }

            if (!multiUserSettingsContainer.TryGetSettingsValue("AutoAcceptConnectionRequests", out isAutoAcceptJoinRequest))
            {
                return false;
            }

            return true;
        }

        private void SetAutoAcceptToggle(bool isEnabled)
        {
            SessionPanelController.SetAutoAcceptToggleEnabled(isEnabled);
        }

        private async void Gui_DenyUser(User sessionUser)
        {
            // A user without a pending join request is skipped, but the list is refreshed either
            // way.
            if (sessionUser.JoinRequest is { } joinRequest)
            {
                await joinRequest.Deny();
            }
            UpdateUserList();
        }

        private async void Gui_AcceptUser(User user)
        {
            // Unlike Gui_DenyUser, this handler does not refresh the list after accepting.
            if (user == null) return;

            await user.JoinRequest.Accept();
        }

        private void Gui_KickUser(User user) => MultiUserService.KickUser(user);

        // The multi-user service carries no voice channel, so there is nothing to mute: the request is logged.
        private void Gui_MuteUser(User user) => CalnoDex.DebugLogWarning("Mute: the session has no voice channel.", this);
        private void Gui_UnmuteUser(User user) => CalnoDex.DebugLogWarning("Unmute: the session has no voice channel.", this);

        private void Gui_CancelPendingSessionRequest()
        {
            // Clears the session window's IP list before the service cancels the join.
            SessionWindowHandler.ClearIpList();
            MultiUserService.CancelJoinSession();
        }
        /// <summary>
        /// Reads the current value, stores its inverse, updates the toggle and saves the category
        /// as a user setting. If reading or writing the value fails, nothing changes. For example,
        /// a stored true becomes false, the toggle turns off and the USER file is saved.
        /// </summary>
        private void Gui_ChangeAutoAcceptJoinRequests()
        {
            if (!TryGetSettingsForAutoAcceptJoinRequest(out var multiUserSettingsContainer, out var isAutoAccept))
            {
                return;
            }

            isAutoAccept = !isAutoAccept;
            if (!multiUserSettingsContainer.TrySetSettingsValue("AutoAcceptConnectionRequests", isAutoAccept))
            {
                return;
            }

            SetAutoAcceptToggle(isAutoAccept);
            _settingsIOMediator.SaveSettings(multiUserSettingsContainer, SettingsSavedFileType.USER);
        }

        private void Gui_CloseSession() => MultiUserService.CloseSession();
        private void Gui_LeaveSession() => MultiUserService.LeaveSession();
        private bool Gui_IsMasterUser() => MultiUserService.IsHost;
        /// <summary>
        /// True only when the client is in a session that runs in Local mode.
        /// </summary>
        private bool Gui_IsLocalSession() => MultiUserService.IsInSession && MultiUserService.Mode == MultiUserMode.Local;
    }
}
