namespace CalriNia.Services.MultiUser
{
    /// <summary>
    /// Command indices of the user synchronization sub service.
    /// </summary>
    public enum UserSyncCommands : byte
    {
        RegisterAsNewUser,
        RegistrationDone,
        UserAdded,
        UserRemoved,
        NewDisplayName
    }
}
