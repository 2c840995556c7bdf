// Stand-in for Unity.Netcode.NotListeningException (Netcode for GameObjects): an operation needs a running NetworkManager.
using System;

namespace Unity.Netcode
{
    public class NotListeningException : Exception
    {
        public NotListeningException()
        {
        }

        public NotListeningException(string message) : base(message)
        {
        }
    }
}
