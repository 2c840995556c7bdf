namespace CalriNia.Services.MultiUser
{
    /// <summary>
    /// Command indices of the remote method call sub service.
    /// </summary>
    public enum RemoteMethodCommands : byte
    {
        RemoteCallParams,
        RemoteCallSynchronizable
    }
}
