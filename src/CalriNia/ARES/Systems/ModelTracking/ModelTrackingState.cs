/*
 * Model tracking states; None is 0 and the default, then Tracking, Critical and Lost.
 */
namespace CalriNia.ARES.Systems.ModelTracking
{
    public enum ModelTrackingState
    {
        None,
        Tracking,
        Critical,
        Lost
    }
}
