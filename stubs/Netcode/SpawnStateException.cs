// Stand-in for Unity.Netcode.SpawnStateException (Netcode for GameObjects): an object is not in the needed spawn state.
using System;

namespace Unity.Netcode
{
    public class SpawnStateException : Exception
    {
        public SpawnStateException()
        {
        }

        public SpawnStateException(string message) : base(message)
        {
        }
    }
}
