// Stand-in for Zenject's Zenject.ZenjectException: raised when a binding or resolve fails.
using System;

namespace Zenject
{
    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message)
        {
        }

        public ZenjectException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
