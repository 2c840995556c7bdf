/*
 * Directory kinds with upper-case names; PROJECT_DIR is 0 and the default.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Settings
{
    public enum VisionLibDirectoryType
    {
        PROJECT_DIR,
        LOCAL_STORAGE_DIR,
        CAPTURE_DIR,
        STREAMING_ASSETS_DIR
    }
}
