namespace CalriNia.Services.MultiUser
{
    /// <summary>
    /// Command indices of the hierarchy property synchronization sub service.
    /// </summary>
    public enum HierarchyTreeSyncCommands : byte
    {
        AllHierarchyTreePropertyStatesRequested,
        HierarchyTreePropertyChangesReceived
    }
}
