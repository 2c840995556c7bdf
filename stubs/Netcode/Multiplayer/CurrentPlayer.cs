// Stand-in for Unity.Multiplayer.Playmode.CurrentPlayer (Multiplayer Play Mode package): the editor play-mode tags of this player;
// outside the editor there are none.
using System;

namespace Unity.Multiplayer.Playmode
{
    public static class CurrentPlayer
    {
        public static string[] ReadOnlyTags() => Array.Empty<string>();
    }
}
