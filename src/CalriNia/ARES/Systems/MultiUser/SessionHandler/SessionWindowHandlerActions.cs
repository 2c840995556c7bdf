/*
 * Session-typed multi-panel window actions with no members of their own.
 */
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    public class SessionWindowHandlerActions : MultiPanelWindowActions<SessionConnectionType>
    {
    }
}
