using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.Input;
using CalriNia.VeldeLin.Definitions.InputService;
using CalriNia.VeldeLin.Utilities.PlatformUtils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CalriNia.VeldeLin.Core.Services
{
    public interface ICalriNiaInputHandlerProvider : IVeldeLinService
    {
        /// <summary>
        /// The delegate passes the handler object, its name, its type and its execution priority.
        /// </summary>
        event InputHandlerRegisteredEvent OnInputHandlerRegistered;

        event Action InputHandlersInitialized;

        /// <summary>
        /// The flag is public and can be set from outside the provider.
        /// </summary>
        bool AreInputHandlersInitialized { get; set; }

        /// <summary>
        /// Utility method to register input handlers
        /// </summary>
        void RegisterInputHandlers(List<GameObject> inputHandlers, InputHandlerExecutionPriority executionPriority, Transform parentTransform);

        /// <summary>
        /// Public, so code outside the provider can raise InputHandlersInitialized.
        /// </summary>
        void RaiseInputHandlersInitialized();

        /// <summary>
        /// Gets the registered input handlers with a specific <see cref="InputHandlerExecutionPriority"/>
        /// </summary>
        List<ICalriNiaInputHandlerConfiguration> GetInputHandlerConfigurations(InputHandlerExecutionPriority executionPriority);

        /// <summary>
        /// Gets all registered input handlers of a specific type.
        /// </summary>
        List<T> GetInputHandlers<T>() where T : IEventSystemHandler;
    }
}
