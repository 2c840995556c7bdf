namespace CalriNia.VeldeLin.Definitions.SpatialAwarenessService.BarCodeService
{
    /// <summary>
    /// State of the bar-code service.
    /// </summary>
    public enum QRServiceState
    {
        NotInitialized,
        NotReady,
        Initializing,
        Ready,
        NotStarted,
        Initialized,
        ConfigurationProfileMissing,
    }
}
