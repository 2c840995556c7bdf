namespace CalriNia.Services.MultiUser.FileSharing
{
    /// <summary>
    /// Sharing state of a model: not shared, requested from the host, or received.
    /// </summary>
    public enum SharedContentState
    {
        NotShared,
        Pending,
        Received
    }
}
