/*
 * Cloud panel controller that adds nothing to the base; it only restricts the actions argument to
 * CloudSessionGUIActions.
 */
namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
	public class CloudSessionPanelController : BaseSessionPanelController
	{
		public CloudSessionPanelController(SessionPanelGUIProfile guiProfile, CloudSessionGUIActions actions) : base(guiProfile, actions)
		{
		}
	}
}
