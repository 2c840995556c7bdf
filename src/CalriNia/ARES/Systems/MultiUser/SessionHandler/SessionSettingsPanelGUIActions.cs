/*
 * Settings action set; it adds no members to the base.
 */
namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    public class SessionSettingsPanelGUIActions : BaseConnectionSessionGUIActions
    {
        
    }
}
