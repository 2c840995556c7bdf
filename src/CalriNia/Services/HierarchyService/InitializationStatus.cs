namespace CalriNia.Services.HierarchyService
{
    /// <summary>
    /// Progress of building a hierarchy tree.
    /// </summary>
    public enum InitializationStatus
    {
        Started,
        Creating,
        Initializing,
        Ready,
        Finished
    }
}
