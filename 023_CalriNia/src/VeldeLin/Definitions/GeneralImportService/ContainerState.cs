namespace CalriNia.VeldeLin.Definitions.GeneralImportService
{
    /// <summary>
    /// Initialized is 0, the value of an unset ContainerState.
    /// </summary>
    public enum ContainerState
    {
        Initialized,
        Pending,
        Ready,
        Processing,
        Loading,
        Loaded,
        Converted,
        Confirmed,
        Progression,
        Finished,
        Completed,
        Removed,
        None = Initialized,
        Undefined = Initialized,
        loaded = Loaded,
    }
}
