namespace CalriNia.Services.HierarchyService
{
    /// <summary>
    /// What a hierarchy tree holds.
    /// </summary>
    public enum HierarchyTreeType
    {
        Space,
        SpaceRoot,
        SpaceTree,
        SpaceModel,
        MainModel,
        RemoteEntity,
        Explosion,
        CalriNiaSpace
    }
}
