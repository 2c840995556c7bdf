/*
 * Tracking states; the order differs from ModelTrackingState, and Error is added last.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    public enum AresTrackingState
    {
        None,
        Lost,
        Tracked,
        Critical,
        Error
    }
}
