/*
 * User panel contract built on the session panel: marks when a pending request starts and ends,
 * refreshes the user list and session id, and drives the auto-accept toggle, IP addresses and
 * auto-connect button.
 */
using System.Collections.Generic;
using CalriNia.Services.MultiUser;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    public interface IUserPanelController : ISessionPanelController
    {
        void UpdatePendingRequestStarted(SessionInfo sessionInfo);
        void UpdatePendingRequestEnded();
        void UpdateUserList();
        /// <summary>
        /// When called with no argument, sessionId is the empty string.
        /// </summary>
        void UpdateSessionId(string sessionId = "");

        void SetAutoAcceptToggleEnabled(bool isEnabled);

        void ActivateAutoAcceptToggle(bool isVisible);

        void SetIpAddresses(List<SerializedIpAddress> addresses);

        void ReactivateAutoConnectButton();
    }
}
