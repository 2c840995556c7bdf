namespace CalriNia.VeldeLin.Definitions.HierarchyService
{
    /// <summary>
    /// Listed from Created to Destroyed; numeric comparisons follow this order.
    /// </summary>
    public enum HierarchyStatus
    {
        Created,
        Initialized,
        Ready,
        FinishedImport,
        BeforeDestroy,
        Destroyed,
        Available,
        BeforeTreeRemoved,
        Prepared = Created,
        AfterTreeInitialized = Initialized,
        TreeReady = Ready,
        // The tree's initialization ends in its Finished state, which the service reports as Ready (nothing raises FinishedImport).
        InitializationFinished = Ready,
        BeforeDestroyed = BeforeDestroy,
        BeforeTreeDestroyed = BeforeDestroy,
        TreeBeforeDestroyed = BeforeDestroy,
        AfterTreeDestroyed = Destroyed,
    }
}
