// Stand-in for Unity.Multiplayer.MultiplayerRoleFlags (Unity Multiplayer Play Mode / Dedicated Server package): roles a build plays.
using System;

namespace Unity.Multiplayer
{
    [Flags]
    public enum MultiplayerRoleFlags
    {
        Client = 1,
        Server = 2,
        ClientAndServer = Client | Server
    }
}
