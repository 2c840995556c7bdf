namespace CalriNia.Services.MultiUser
{
    /// <summary>
    /// Role of a user in a multi-user session.
    /// </summary>
    public enum MultiUserRole
    {
        NotInSession,
        Host,
        Client,
        Server
    }
}
