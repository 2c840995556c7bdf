namespace CalriNia.Services.MultiUser
{
    /// <summary>
    /// Command indices of the transform synchronization sub service.
    /// </summary>
    public enum TransformSyncCommands : byte
    {
        StartedSmoothTransform,
        SmoothTransformUpdate,
        EndedSmoothTransform,
        SyncedTransformsHard,
        RequestState,
        SetState
    }
}
