/*
 * Signals a failed service initialization, with the message formatted as the service's full type
 * name, a colon, then the given text.
 */
using System;

namespace CalriNia.VeldeLin.Core.Services
{
    public class ServiceFailedInitializationException : Exception
    {
        public ServiceFailedInitializationException(BaseVeldeLinService service, string message) : base($"{service.GetType()}: {message}") { }
    }
}
