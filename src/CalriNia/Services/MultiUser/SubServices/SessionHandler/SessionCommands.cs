namespace CalriNia.Services.MultiUser.SubServices.SessionHandler
{
    /// <summary>
    /// Command indices of the session handshake.
    /// </summary>
    public enum SessionCommands : byte
    {
        JoinSessionRequest,
        JoinSessionResponse
    }
}
