namespace CalriNia.Services.MultiUser
{
    /// <summary>
    /// Answer of a host to a join request.
    /// </summary>
    public enum SessionJoinResponseType
    {
        Accepted,
        Declined,
        Aborted,
        Error,
        InvalidRequest,
        TimedOut,
        NoUniqueIdGenerated,
        Rejected = Declined,
    }
}
