/*
 * Declares a metadata service that is set up through Initialize with its configuration and the
 * service interface type.
 */
using System;

namespace CalriNia.VeldeLin.Core.Services
{
    public interface ICalriNiaMetadataProviderService : IVeldeLinService
    {
        void Initialize(BaseCalriNiaMetadataServiceConfiguration metadataServiceConfig, Type metadataServiceInterface);
    }
}
