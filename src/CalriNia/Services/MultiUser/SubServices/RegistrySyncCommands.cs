namespace CalriNia.Services.MultiUser.SubServices
{
    /// <summary>
    /// Command indices of the network reference registry synchronization.
    /// </summary>
    public enum RegistrySyncCommands : byte
    {
        RequestAndReserveIds,
        RespondWithIds,
        ReleaseIds
    }
}
