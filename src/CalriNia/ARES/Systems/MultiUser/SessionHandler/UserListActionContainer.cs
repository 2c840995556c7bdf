/*
 * Delegates each user list row calls for kick, mute or unmute (one bool-flagged callback), accept
 * and deny. IsMasterUser decides whether a row shows its kick button.
 */
using System;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.Services.MultiUser;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    public class UserListActionContainer : CalriNiaScrollableListActionsContainer
    {
        public Action<User> KickUser;
        public Action<User, bool> MuteUser;
        public Action<User> AcceptUser;
        public Action<User> DenyUser;
        public Func<bool> IsMasterUser;
    }
}
