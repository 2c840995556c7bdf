using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Core.Input;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.InputService;
using CalriNia.VeldeLin.Utilities.InterfaceUtils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CalriNia.Services.InputService
{
    /// <summary>
    /// Class responsible for the CalriNia Input Handling (handler components that are supposed to receive input from the MRTK).
    /// </summary>
    public class CalriNiaInputHandlerProvider : BaseVeldeLinService,  ICalriNiaInputHandlerProvider
    {

        #region private fields
        /// <summary>
        /// The configuration profile for the Input Handler Provider.
        /// </summary>
        private readonly CalriNiaInputHandlerProviderConfiguration _configurationProfile;
        /// <summary>
        /// Storage for all currently registered input handlers.
        /// </summary>
        protected Dictionary<Type, List<IEventSystemHandler>> _inputHandlersPerType = new Dictionary<Type, List<IEventSystemHandler>>();
        #endregion

        #region public properties
        /// <inheritdoc />
        public event Action InputHandlersInitialized;
        /// <inheritdoc />
        public event InputHandlerRegisteredEvent OnInputHandlerRegistered;
        /// <inheritdoc />
        public bool AreInputHandlersInitialized
        {
            get => _areInputHandlersInitialized;
            set => _areInputHandlersInitialized = value;
        }
        #endregion

        #region constructors
        /// <inheritdoc />
        public CalriNiaInputHandlerProvider(BaseCalnoDexServiceConfiguration configurationProfile, Type appServiceInterfaceType) : base(configurationProfile, appServiceInterfaceType)
        {
            _configurationProfile = (CalriNiaInputHandlerProviderConfiguration)configurationProfile;
        }
        #endregion

        #region protected fields
        
        /// <summary>
        /// Storage to indicate if input handlers are initialized or not.
        /// </summary>
        protected bool _areInputHandlersInitialized = false;
        #endregion

        #region methods
        /// <inheritdoc />
        public List<T> GetInputHandlers<T>() where T : IEventSystemHandler
        {
            // Returns null, not an empty list, when nothing was registered under exactly
            // typeof(T). Callers must check for null.
            if (!_inputHandlersPerType.ContainsKey(typeof(T)))
            {
                return null;
            }

            // A new list is built on each call, so changing it does not touch the stored registry.
            // The handler components themselves are shared.
            List<T> retValue = new List<T>();
            foreach (var handler in _inputHandlersPerType[typeof(T)])
            {
                retValue.Add((T) handler);
            }
            return retValue;
        }

        /// <inheritdoc />
        public List<ICalriNiaInputHandlerConfiguration> GetInputHandlerConfigurations(InputHandlerExecutionPriority executionPriority)
        {
            // Each call builds a new list. An unknown priority yields null. A null configured list
            // makes Select throw.
            switch (executionPriority)
            {
                case InputHandlerExecutionPriority.Global:
                    return _configurationProfile.GlobalInputHandlers.Select(i => (ICalriNiaInputHandlerConfiguration) i).ToList();
                case InputHandlerExecutionPriority.Modal:
                    return _configurationProfile.ModalInputHandlers.Select(i => (ICalriNiaInputHandlerConfiguration) i).ToList();
                case InputHandlerExecutionPriority.Fallback:
                    return _configurationProfile.FallbackInputHandlers.Select(i => (ICalriNiaInputHandlerConfiguration) i).ToList();
                default:
                    return null;
            }
        }

        /// <inheritdoc />
        public void RegisterInputHandlers(List<GameObject> inputHandlers, InputHandlerExecutionPriority executionPriority, Transform parentTransform)
        {
            // For each input handler that has been configured for the given priority
            foreach (var inputHandler in inputHandlers)
            {
                // Each prefab needs a component implementing IEventSystemHandler. Without one,
                // componentInstance is null, GetType throws, and the remaining prefabs are neither
                // instantiated nor registered. Only the first matching component on the instance
                // is registered.
                bool hasRegisteredHandler = false;
                // Create the instance
                GameObject inputHandlerInstance = UnityEngine.Object.Instantiate(inputHandler, parentTransform);
                // Get the handler component
                IEventSystemHandler componentInstance = inputHandlerInstance.GetComponent<IEventSystemHandler>();
                // Get all implemented interfaces of the handler that derived from IEventSystemHandler
                var type = componentInstance.GetType();
                var implementedInterfaces = type
                    .GetImplementedInterfaces<IEventSystemHandler>(true);

                // Iterate over the interfaces - if the interface is also a event system handler - register it with the event system
                foreach (var implementedInterface in implementedInterfaces)
                {
                    // Interfaces that do not derive from IEventSystemHandler are skipped, so every
                    // storage key is an event system handler interface.
                    if (!InterfaceUtilities.HasInterface<IEventSystemHandler>(implementedInterface))
                        continue;
                    
                    // Add the input handler component to the EventSystem
                    if (!_inputHandlersPerType.ContainsKey(implementedInterface))
                    {
                        _inputHandlersPerType[implementedInterface] = new List<IEventSystemHandler>();
                    }
                    // One component is stored under every qualifying interface it implements.
                    // Registering the same prefab twice stores two separate instances. Nothing
                    // here ever removes entries.
                    _inputHandlersPerType[implementedInterface].Add(componentInstance);
                    
                    hasRegisteredHandler = true;
                }
                // Iterate over the interfaces - if the interface is not the IEventSystemHandler itself:
                // This way, the interface that implements the IEventSystemHandler can be registered with the manager,
                // so when the manager is asked for an interface of this implemented type, it will provide the component, which also implements the IEventSystemHandler,
                // so the event system will be a happy camper :)
                if (hasRegisteredHandler)
                {
                    // The event receives a second interface set queried with other options, not
                    // the set used as storage keys above.
                    implementedInterfaces = type
                        .GetImplementedInterfaces<IEventSystemHandler>(true, false);
                    // Raised once per instance, and only after all its interfaces are stored, so
                    // subscribers can already find it through GetInputHandlers.
                    RaiseOnInputHandlerRegistered(inputHandlerInstance, executionPriority, implementedInterfaces);
                }
            }
        }

        /// <inheritdoc />
        public void RaiseInputHandlersInitialized()
        {
            // Call the event, if anything's subscribed
            InputHandlersInitialized?.Invoke();

            // Subscribers run before completion is reported. Nothing guards against repeated
            // calls, so each call raises the event again.
            OnInitializationCompletedSuccessfully();
        }
        /// <summary>
        /// Implements the fire and forget strategy for the OnInputHandlerRegistered event
        /// </summary>
        private void RaiseOnInputHandlerRegistered(GameObject handlerGameObject, InputHandlerExecutionPriority executionPriority, Type[] implementedInterfaces)
        {
            // Call the event, if anything's subscribed
            OnInputHandlerRegistered?.Invoke(handlerGameObject, executionPriority, implementedInterfaces);
        }
        #endregion
    }
}
