// Stand-in for Unity.Multiplayer.MultiplayerRolesManager (Unity Dedicated Server package): the role of this player.
// A player is a client; a headless run (-batchmode or -nographics on the command line) plays the server role.
using System;
using System.Linq;

namespace Unity.Multiplayer
{
    public static class MultiplayerRolesManager
    {
        public static MultiplayerRoleFlags ActiveMultiplayerRoleMask
        {
            get
            {
                var args = Environment.GetCommandLineArgs();
                var headless = args.Any(a => string.Equals(a, "-batchmode", StringComparison.OrdinalIgnoreCase) || string.Equals(a, "-nographics", StringComparison.OrdinalIgnoreCase));
                return headless ? MultiplayerRoleFlags.Server : MultiplayerRoleFlags.Client;
            }
        }
    }
}
