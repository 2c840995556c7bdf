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
        InitializationFinished = FinishedImport,
        BeforeDestroyed = BeforeDestroy,
        BeforeTreeDestroyed = BeforeDestroy,
        TreeBeforeDestroyed = BeforeDestroy,
        AfterTreeDestroyed = Destroyed,
    }
}
