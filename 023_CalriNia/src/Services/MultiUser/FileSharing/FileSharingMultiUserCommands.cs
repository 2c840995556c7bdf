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
        TransformSyncRequest
    }
}
