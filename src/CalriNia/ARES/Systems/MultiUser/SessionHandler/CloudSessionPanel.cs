/*
 * Cloud session panel and its action set: the panel enables or disables create, join, QR and clear
 * controls from the connection state and the typed session ID, and hands validation and joining to
 * the mediator's callbacks.
 */
using System;
using CalriNia.Services.MultiUser;
using UnityEngine;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
	public class CloudSessionGUIActions : BaseConnectionSessionGUIActions
	{
		/// <summary>
		/// Invoked with the typed session ID when the user joins.
		/// </summary>
		public Action<string> JoinSessionWithID;
		/// <summary>
		/// Checks the input text; it is invoked without a null check, so it must be assigned.
		/// </summary>
		public Func<string, bool> IsSessionIDValid;
	}

    public class CloudSessionPanel : BaseSessionPanel
    {
        [SerializeField] 
        private GameObject _pendingConnectionToCloudContent;
        [SerializeField]
        private GameObject _roomQueryDisabled;

        private CloudSessionGUIActions _cloudPanelActions => PanelActions as CloudSessionGUIActions;

        protected override void Initialize()
        {
        }

        public override void UpdateConnectionState(ConnectionState state)
        {
            base.UpdateConnectionState(state);

            // Create and join only become possible while a cloud creation or join is pending.
            bool isInConnectionProcess = state == ConnectionState.CloudSessionCreationPending ||
                                         state == ConnectionState.CloudSessionJoiningPending;

            // Example: JoinSessionPending, blank field, connection not lost gives create on and
            // join off; typing an ID flips them, so the two are never on together.
            bool canCreateSession = isInConnectionProcess && string.IsNullOrWhiteSpace(HostAddressText) && !MultiUserService.MultiUserModel.IsPhotonConnectionLost;

            CreateSessionAction.SetEnabledState(canCreateSession);
            
            bool canJoinSession = isInConnectionProcess && !string.IsNullOrWhiteSpace(HostAddressText) && !MultiUserService.MultiUserModel.IsPhotonConnectionLost;

            JoinSessionAction.SetEnabledState(canJoinSession);
            
            // QR joining is offered only while a join is pending, not during creation.
            ConnectViaQRCodeAction.SetEnabledState(state == ConnectionState.CloudSessionJoiningPending);
            ClearInputField.SetEnabledState(!isInConnectionProcess);
            
            // The pending-connection content and the disabled-room-query content are shown in
            // turn, never at the same time.
            _pendingConnectionToCloudContent.SetActive(isInConnectionProcess);
            _roomQueryDisabled.SetActive(!isInConnectionProcess);
        }

        protected override bool IsInputFieldTextValid(string text)
        {
	        return _cloudPanelActions.IsSessionIDValid.Invoke(text);
        }

        protected override void Gui_JoinSession()
        {
	        _cloudPanelActions.JoinSessionWithID.Invoke(HostAddressText);
        }
    }
}
