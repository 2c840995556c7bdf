/*
 * Application roles that can be combined bitwise. Server is zero, so HasFlag(Server) is true for
 * every value. XRClient and Client are aliases of ARClient and UIClient.
 */
using System;

namespace _Absorber.Core.Config
{
    [Flags]
    public enum ApplicationMode
    {
        Server = 0x00,
        ARClient = 0x01,
        UIClient = 0x02,
        SoloClient = 0x04,
        Administrator = 0x08,
        UIServer = 0x10,
        DeveloperMode = 0x20,
        Standard = 0x40,
        Viewer = 0x80,
        AbsorberWithStreaming = 0x100,
        AbsorberWithViewRendering = 0x200,
        Usable = 0x400,
        XRClient = ARClient,
        Client = UIClient
    }
}
