/*
 * List actions container that adds a callback fired with the SessionInfo of the selected list
 * item.
 */
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.Services.MultiUser;
using System;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    public class SessionListActionsContainer : CalriNiaScrollableListActionsContainer
    {
        public Action<SessionInfo> SessionSelected;
    }
}
