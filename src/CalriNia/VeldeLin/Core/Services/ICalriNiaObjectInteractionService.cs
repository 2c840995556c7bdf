/*
 * Declares an object interaction service whose only member beyond the base service contract is
 * Initialize, which takes a configuration and an interface type.
 */
using System;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService;

namespace CalriNia.VeldeLin.Core.Services
{
    public interface ICalriNiaObjectInteractionService : IVeldeLinService
    {
        void Initialize(BaseCalriNiaObjectInteractionServiceConfiguration interactionServiceConfig, Type interactionServiceInterface);
    }
}
