/*
 * Startup sequence for MonoBehaviours that must wait for CalnoDex services before doing work.
 * Awake waits for all services to be registered, then for the platform provider to finish
 * initializing, and caches its mixed reality platform. OnEnable waits for all services to be
 * initialized, then fetches the input handler provider and calls Initialize once its handlers are
 * ready. Every wait helper runs its callback at once with null event args if the condition already
 * holds; otherwise it subscribes to the matching CalnoDex event. Overrides of the callbacks must
 * therefore accept null args.
 */
using System;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Platform;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Utilities;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Mediators
{
    [Serializable]
    public abstract class BaseCalnoDexMediator : MonoBehaviour
    {
        /// <summary>
        /// Null until OnPlatformProviderInitialized runs.
        /// </summary>
        [NonSerialized] private ICalriNiaXRPlatform _activeXRPlatform;
        [NonSerialized] protected ICalriNiaInputHandlerProvider _InputHandlerProvider;
        protected ICalriNiaXRPlatform _ActiveXRPlatform => _activeXRPlatform;

        protected virtual void Awake()
        {
            RegisterToAllServicesRegisteredEvent(OnAllServicesRegistered);
        }

        protected virtual void OnEnable()
        {
            // Runs on every enable, so each re-enable registers the callback again.
            RegisterToAllServicesInitializedEvent(OnAllServicesInitialized);
        }

        protected virtual void RegisterToServiceSelfInitialization<T>(
            ServiceInitializationCallback callback)
            where T : IVeldeLinService
        {
            T service = CalnoDex.GetService<T>(null, true);
            // A missing service counts as not ready, so the callback waits for its event instead
            // of firing.
            if (service == null || !service.IsSelfInitialized)
            {
                CalnoDex.RegisterToServiceInitializationEvents<T>(
                    args => callback(args),
                    CalnoDex.ServiceInitializationEventType.SelfInitialization
                );
            }
            else
            {
                callback(null);
            }
        }

        protected virtual void RegisterToServiceInitializationCompleted<T>(
            ServiceInitializationCallback callback)
            where T : IVeldeLinService
        {
            T service = CalnoDex.GetService<T>(null, true);
            // Same pattern as above, but waits for full initialization rather than
            // self-initialization.
            if (service == null || !service.IsInitialized)
            {
                CalnoDex.RegisterToServiceInitializationEvents<T>(
                    args => callback(args),
                    CalnoDex.ServiceInitializationEventType.InitializationComplete
                );
            }
            else
            {
                callback(null);
            }
        }

        private void RegisterToAllServicesRegisteredEvent(
            ServiceInitializationCallback callback)
        {
            if (!CalnoDex.AreAllServicesRegistered)
            {
                CalnoDex.RegisterToAllServicesRegisteredEvent(
                    args => callback(args)
                );
            }
            else
            {
                callback(null);
            }
        }

        private void RegisterToAllServicesInitializedEvent(
            ServiceInitializationCallback callback)
        {
            if (!CalnoDex.AreAllServicesInitialized)
            {
                CalnoDex.RegisterToAllServicesInitializedEvent(
                    args => callback(args)
                );
            }
            else
            {
                callback(null);
            }
        }

        protected virtual void OnAllServicesRegistered(CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            RegisterToServiceInitializationCompleted<ICalriNiaPlatformProvider>(OnPlatformProviderInitialized);
        }

        protected virtual void OnPlatformProviderInitialized(CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            // Read from CalnoDex.PlatformProvider rather than from the event args, which are null
            // when the provider was already initialized.
            _activeXRPlatform = CalnoDex.PlatformProvider.MixedRealityPlatform;
        }

        protected virtual void OnAllServicesInitialized(CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            RegisterForInputHandlers();
        }

        private void RegisterForInputHandlers()
        {
            _InputHandlerProvider =
                CalnoDex.GetService<ICalriNiaInputHandlerProvider>(null, true);

            // Without a provider, only a warning is logged and Initialize is never called.
            if (_InputHandlerProvider != null)
            {
                if (_InputHandlerProvider.AreInputHandlersInitialized)
                {
                    Initialize();
                }
                else
                {
                    _InputHandlerProvider.InputHandlersInitialized += InputHandlerProvider_InputHandlersInitialized;
                }
            }
            else
            {
                Debug.LogWarning("Could not retrieve Input Handler Provider. Please check the configuration profiles.");
            }
        }

        private void InputHandlerProvider_InputHandlersInitialized()
        {
            Initialize();
        }

        /// <summary>
        /// Signature for every wait callback; eventArgs is null whenever the awaited condition
        /// already held.
        /// </summary>
        protected delegate void ServiceInitializationCallback(
            CalnoDex.ServiceRegistryEventArgs eventArgs);

        public virtual void Initialize()
        {
            // Detaches the deferred-initialization handler so a later InputHandlersInitialized
            // event does not run Initialize again. It dereferences _InputHandlerProvider, so
            // calling it before RegisterForInputHandlers has found a provider throws. Overrides
            // should call it.
            _InputHandlerProvider.InputHandlersInitialized -= InputHandlerProvider_InputHandlersInitialized;
        }

        protected List<T> InitializeInputHandlers<T>() where T : IEventSystemHandler
        {
            if (_InputHandlerProvider == null)
            {
                Debug.LogWarning("No Input Handler Provider found. Please check the configuration of the Input Service.");
                return null;
            }

            var inputHandlers = _InputHandlerProvider.GetInputHandlers<T>();
            // Both a missing provider and an empty list give null rather than an empty list, so
            // callers must check for null.
            if (inputHandlers == null || inputHandlers.Count <= 0)
            {
                Debug.LogWarning("The Input Handler Provider has no Input Handlers. Please check the configuration of the Input Handler Provider.");
                return null;
            }

            return inputHandlers;
        }
    }
}
