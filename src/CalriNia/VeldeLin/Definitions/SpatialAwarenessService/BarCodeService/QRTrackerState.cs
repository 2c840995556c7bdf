/*
 * States a bar-code tracker can report.
 */
namespace CalriNia.VeldeLin.Definitions.SpatialAwarenessService.BarCodeService
{
    /// <summary>
    /// State of a bar-code tracker.
    /// </summary>
    public enum QRTrackerState
    {
        None,
        NotInitialized,
        NotReady,
        Ready,
        Tracking,
        NotSupported,
        UnknownError,
        Initialized,
        CreatingTracker,
        Paused,
        Deactivated,
        PermissionDenied,
        /// <summary>
        /// Alias with the same underlying value as PermissionDenied, so the two compare equal.
        /// </summary>
        Denied = PermissionDenied,
    }
}
