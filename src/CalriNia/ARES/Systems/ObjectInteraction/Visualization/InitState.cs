/*
 * Four initialization stages, from TreeInitialized (0) to InitializationFinished (3).
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.Visualization
{
    public enum InitState
    {
        TreeInitialized,
        TreeRegistered,
        StandardModeInitialized,
        InitializationFinished,
    }
}
