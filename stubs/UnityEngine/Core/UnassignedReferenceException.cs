// Stand-in for Unity's UnityEngine.UnassignedReferenceException (core module).
using System;

namespace UnityEngine
{
    public class UnassignedReferenceException : Exception
    {
        public UnassignedReferenceException() { }
        public UnassignedReferenceException(string message) : base(message) { }
        public UnassignedReferenceException(string message, Exception innerException) : base(message, innerException) { }
    }
}
