/*
 * Settings panel controller that only limits the actions argument to
 * SessionSettingsPanelGUIActions.
 */
namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    public class SessionSettingsPanelController : BaseSessionPanelController
    {
        public SessionSettingsPanelController(SessionPanelGUIProfile guiProfile, SessionSettingsPanelGUIActions actions) : base(guiProfile, actions)
        {
        }
    }
}
