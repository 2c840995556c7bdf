/*
 * Auto-init states: None (0, the default), Preparing, Inactive, Ready or Error.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    public enum AresAutoInitState
    {
        None,
        Preparing,
        Inactive,
        Ready,
        Error
    }
}
