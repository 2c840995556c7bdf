namespace CalriNia.Services.MultiUser.FileSharing
{
    /// <summary>
    /// Command indices of the file transfer connection. They share the file sharing sub-service's command map with
    /// <see cref="FileSharingMultiUserCommands"/>: the request takes 3, as the cloud sub-service's request does.
    /// </summary>
    public enum FileSharingCommands : byte
    {
        GetSharedContentRequest = 3
    }
}
