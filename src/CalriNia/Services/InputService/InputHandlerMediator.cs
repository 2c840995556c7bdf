/*
 * Waits for the platform provider, then the input handler provider, then MRTK's input system, and
 * only then registers the configured input handlers. Registration goes through the provider, which
 * reports each created handler back via OnInputHandlerRegistered. This mediator then attaches each
 * one to MRTK as a global, modal or fallback handler, depending on its priority. Once all
 * configurations are processed, the provider is flagged as initialized and its initialized event
 * is raised.
 */
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using UnityEngine;
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit;
using CalriNia.VeldeLin.Definitions.InputService;
using CalriNia.VeldeLin.Core.Input;
using UnityEngine.EventSystems;
using System.Collections;
using System;
using CalriNia.VeldeLin.Utilities.PlatformUtils;

namespace CalriNia.Services.InputService {
    public class InputHandlerMediator : BaseCalnoDexMediator {

        #region initialization
        protected override void OnPlatformProviderInitialized(CalnoDex.ServiceRegistryEventArgs eventArgs) {
            base.OnPlatformProviderInitialized(eventArgs);

            RegisterToInputHandlerProviderInitialization(OnInputHandlerProviderInitialized);
        }

        private void RegisterToInputHandlerProviderInitialization(ServiceInitializationCallback callback) {
            // Any missing link counts as not ready and defers to the InitializationComplete event.
            // When the provider is already self-initialized, the callback runs at once with null
            // args, which OnInputHandlerProviderInitialized does not use.
            if(CalnoDex.InputService == null || CalnoDex.InputService.InputHandlerProvider == null || !CalnoDex.InputService.InputHandlerProvider.IsSelfInitialized) {
                CalnoDex.RegisterToServiceInitializationEvents<ICalriNiaInputHandlerProvider>((CalnoDex.ServiceRegistryEventArgs args) => { callback(args); }, CalnoDex.ServiceInitializationEventType.InitializationComplete);
            }
            else {
                callback(null);
            }
        }

        protected virtual void OnInputHandlerProviderInitialized(CalnoDex.ServiceRegistryEventArgs eventArgs) {
            // The coroutine lets InitializeSelf wait across frames for MRTK's input system.
            this.StartCoroutine(InitializeSelf());
        }

        private IEnumerator InitializeSelf() {
            // Yields one frame at a time until CoreServices.InputSystem is non-null, with no time
            // limit.
            while (CoreServices.InputSystem == null) {
                yield return null;
            }

            _MRTKInputSystem = CoreServices.InputSystem;

            _InputHandlerProvider = CalnoDex.InputService.InputHandlerProvider;
            // Subscribing before RegisterInputHandlers ensures that handlers created during
            // registration are routed to MRTK.
            _InputHandlerProvider.OnInputHandlerRegistered += StartListeningForInputFromInputHandler;
            RegisterInputHandlers();

            _InputHandlerProvider.AreInputHandlersInitialized = true;
            _InputHandlerProvider.RaiseInputHandlersInitialized();
        }
        #endregion

        //InputHandler registration methods
        protected void RegisterInputHandlers() {
            // Priorities are processed in the order Global, Modal, Fallback, and configurations
            // keep their list order within each. Because modal and fallback handlers are pushed,
            // later ones sit above earlier ones.
            RegisterInputHandlers(InputHandlerExecutionPriority.Global, _InputHandlerProvider.GetInputHandlerConfigurations(InputHandlerExecutionPriority.Global));
            RegisterInputHandlers(InputHandlerExecutionPriority.Modal, _InputHandlerProvider.GetInputHandlerConfigurations(InputHandlerExecutionPriority.Modal));
            RegisterInputHandlers(InputHandlerExecutionPriority.Fallback, _InputHandlerProvider.GetInputHandlerConfigurations(InputHandlerExecutionPriority.Fallback));
        }

        protected void RegisterInputHandlers(InputHandlerExecutionPriority executionPriority, List<ICalriNiaInputHandlerConfiguration> inputHandlerConfigurations) {
            foreach (ICalriNiaInputHandlerConfiguration inputHandlerConfiguration in inputHandlerConfigurations) {
                // Configurations whose target platforms do not support _ActiveXRPlatform are
                // skipped as a whole.
                if (inputHandlerConfiguration.TargetPlatforms.Supports(_ActiveXRPlatform)) {
                    _InputHandlerProvider.RegisterInputHandlers(inputHandlerConfiguration.InputHandlers, executionPriority, this.transform);
                }
            }
        }

        protected void StartListeningForInputFromInputHandler(GameObject handlerGameObject, InputHandlerExecutionPriority executionPriority, Type[] implementedInterfaces) {
            // Any priority value other than these three is ignored.
            switch (executionPriority) {
                case InputHandlerExecutionPriority.Global:
                    // Only the first IEventSystemHandler component on the object is used, and it
                    // is registered once for each listed interface type.
                    IEventSystemHandler inputHandlerComponent = handlerGameObject.GetComponent<IEventSystemHandler>();
                    foreach (Type inputHandlerType in implementedInterfaces) {
                        RegisterGlobalInputHandler(inputHandlerType, inputHandlerComponent);
                    }
                    break;

                case InputHandlerExecutionPriority.Modal:
                    _MRTKInputSystem.PushModalInputHandler(handlerGameObject);
                    break;

                case InputHandlerExecutionPriority.Fallback:
                    _MRTKInputSystem.PushFallbackInputHandler(handlerGameObject);
                    break;
            }
        }

        protected void RegisterGlobalInputHandler(Type inputHandlerType, IEventSystemHandler inputHandlerComponent) {
            // Reflection builds RegisterHandler<T> for a type known only at runtime and calls it
            // on the input system instance.
            _ = _MRTKInputSystem.GetType().GetMethod("RegisterHandler").MakeGenericMethod(inputHandlerType).Invoke(_MRTKInputSystem, new object[] { inputHandlerComponent });
        }

        /// <summary>
        /// Captured at construction, when it may be null, and reassigned in InitializeSelf once the
        /// input system exists.
        /// </summary>
        protected IMixedRealityInputSystem _MRTKInputSystem = CoreServices.InputSystem;
    }
}
