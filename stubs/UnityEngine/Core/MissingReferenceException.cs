// Stand-in for Unity's UnityEngine.MissingReferenceException (core module): thrown when a destroyed object is used.
using System;

namespace UnityEngine
{
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException() { }
        public MissingReferenceException(string message) : base(message) { }
        public MissingReferenceException(string message, Exception innerException) : base(message, innerException) { }
    }
}
