using System;

namespace _Absorber.Core.Services.Definition
{
    /// <summary>
    /// Where a service runs. Services check HasFlag against the roles of the process (ClientOnly
    /// for a client, ServerOnly for a server, both for a host): Client runs on clients, servers
    /// and hosts, Server only where the process is a server alone, Disable nowhere.
    /// </summary>
    [Flags]
    public enum ServiceAccessType
    {
        None = 0,
        ClientOnly = 1 << 0,
        ServerOnly = 1 << 1,
        Client = ClientOnly | ServerOnly,
        Server = ServerOnly,
        Disable = 1 << 2
    }
}
