/*
 * Base contract for session panels: takes a new connection state and exposes the panel's session
 * GUI element.
 */
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.Services.MultiUser;
using CalriNia.VeldeLin.Core.GUI;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    public interface ISessionPanelController : IPanelController
    {
        void UpdateConnectionState(ConnectionState state);

        BaseSessionGuiElement SessionPanel { get; }
    }
}
