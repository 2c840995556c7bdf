/*
 * Serializable panel mode container keyed by session connection type, adding nothing to its base.
 */
using System;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    [Serializable]
    public class SessionPanelHandlerContainer : BasePanelModeContainer<SessionConnectionType>
    {
    }
}
