/*
 * Session connection types; Local is 0 and the default, then Cloud, SessionPlayer and
 * SessionSettings.
 */
namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    public enum SessionConnectionType
    {
        Local,
        Cloud,
        SessionPlayer,
        SessionSettings
    }
}
