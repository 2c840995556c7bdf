// Stand-in for Unity's UnityEngine.MissingComponentException (core module).
using System;

namespace UnityEngine
{
    public class MissingComponentException : Exception
    {
        public MissingComponentException() { }
        public MissingComponentException(string message) : base(message) { }
        public MissingComponentException(string message, Exception innerException) : base(message, innerException) { }
    }
}
