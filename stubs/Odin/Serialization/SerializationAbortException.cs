// Stand-in for Odin Serializer's Sirenix.Serialization.SerializationAbortException: serialization or deserialization could not go on (bad data, unknown type, unreadable member).
using System;

namespace Sirenix.Serialization
{
    public class SerializationAbortException : Exception
    {
        public SerializationAbortException(string message) : base(message)
        {
        }

        public SerializationAbortException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
