using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    /// <summary>
    /// GUI controller of the multi-user session window, one panel per connection type.
    /// </summary>
    public interface ISessionHandlerGUIController : ICalriNiaMultiPanelWindowGUIController<SessionConnectionType>
    {

    }
}
