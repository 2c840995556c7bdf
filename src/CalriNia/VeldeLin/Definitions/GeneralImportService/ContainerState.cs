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
        Progression,
        Completed,
        Removed,
        None = Initialized,
        Undefined = Initialized,
        loaded = Loaded,
        // A model imported and placed in the space: the importer sets Completed, the registry's and scene panel's callers read these.
        Confirmed = Completed,
        Finished = Completed,
    }
}
