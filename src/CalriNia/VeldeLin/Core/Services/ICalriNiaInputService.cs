/*
 * Declares an input service that exposes its input handler provider and can activate or deactivate
 * sub-services.
 */
using CalriNia.VeldeLin.Definitions.InputService;
using Microsoft.MixedReality.Toolkit.Input;

namespace CalriNia.VeldeLin.Core.Services
{
    public interface ICalriNiaInputService : IVeldeLinService
    {
        ICalriNiaInputHandlerProvider InputHandlerProvider { get; }
        /// <summary>
        /// Activation takes both a type argument T and a System.Type, while deactivation takes T
        /// alone.
        /// </summary>
        void ActivateSubService<T>(System.Type serviceType) where T : IVeldeLinService;
        void DeactivateSubService<T>() where T : IVeldeLinService;
    }
}
