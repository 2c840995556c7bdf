/*
 * Holds the delegates the session user panel and its header rows call for user moderation, session
 * leave and close, pending-request cancel and the auto-accept toggle. Any delegate left null is
 * skipped by the null-conditional invokes in those callers.
 */
using System;
using CalriNia.Services.MultiUser;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    public class UserGUIActions : BaseSessionGUIActions
    {
        public Action CancelPendingSessionRequest;
        public Action<User> KickUser;
        public Action<User> MuteUser;
        public Action<User> UnmuteUser;
        public Action<User> DenyUser;
        public Action<User> AcceptUser;
        public Action CloseSession;
        public Action LeaveSession;
        public Func<bool> IsMasterUser;
        public Func<bool> IsLocalSession;
        public Action ToggleAutoAcceptJoinRequests;
    }
}
