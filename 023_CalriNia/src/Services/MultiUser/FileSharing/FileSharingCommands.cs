namespace CalriNia.Services.MultiUser.FileSharing
{
    /// <summary>
    /// Command indices of the file transfer connection.
    /// </summary>
    public enum FileSharingCommands : byte
    {
        GetSharedContentRequest
    }
}
