namespace CalriNia.Services.HierarchyService
{
    /// <summary>
    /// What a hierarchy tree holds.
    /// </summary>
    public enum HierarchyTreeType
    {
        Space,
        SpaceModel,
        RemoteEntity,
        Explosion,
        CalriNiaSpace,
        // The space's tree as 035 reads it (the hierarchy window's space tab, the lock manager).
        SpaceRoot = CalriNiaSpace,
        SpaceTree = CalriNiaSpace,
        MainModel = CalriNiaSpace,
    }
}
