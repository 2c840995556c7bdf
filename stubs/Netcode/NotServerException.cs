// Stand-in for Unity.Netcode.NotServerException (Netcode for GameObjects): a server-only operation was called elsewhere.
using System;

namespace Unity.Netcode
{
    public class NotServerException : Exception
    {
        public NotServerException()
        {
        }

        public NotServerException(string message) : base(message)
        {
        }
    }
}
