namespace CalriNia.Services.MultiUser.Modules.Threading
{
    /// <summary>
    /// Errors of the local socket transport.
    /// </summary>
    public enum LocalSocketError
    {
        ConnectionLost,
        ConnectionIDUnknown,
        NoFreePortAvailable,
        UnknownException
    }
}
