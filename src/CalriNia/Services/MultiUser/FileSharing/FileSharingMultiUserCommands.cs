namespace CalriNia.Services.MultiUser.FileSharing
{
    /// <summary>
    /// Command indices of the file sharing sub service.
    /// </summary>
    public enum FileSharingMultiUserCommands : byte
    {
        ReceivedSharedContentRequested,
        ReceivedSharedContentResponse,
        RemoteModelWasDestroyed,
        // 3 and 4 are the sub-classes' own request and response (FileSharingCommands, CloudFileSharingSubService).
        TransformSyncRequest = 5
    }
}
