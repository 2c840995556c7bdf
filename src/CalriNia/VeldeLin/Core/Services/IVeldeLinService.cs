using System;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Services
{
    /// <summary>
    /// A service implements all necessary mechanism for spatial setup.
    /// </summary>
    public interface IVeldeLinService
    {
        /// <summary>
        /// Returns the name of the current <see cref="VeldeLinServiceConfiguration"/>.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Returns the priority of the current <see cref="VeldeLinServiceConfiguration"/>.
        /// </summary>
        uint Priority { get; }

        /// <summary>
        /// Returns whether this service initializes itself or it is initialized by another mechanism.
        /// </summary>
        bool IsSelfInitialized { get; }

        /// <summary>
        /// Returns whether this service is initialized successfully.
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// Returns the service configuration for this service instance.
        /// </summary>
        VeldeLinServiceConfiguration ServiceConfiguration { get; }

        /// <summary>
        /// Returns the service interface this service implements.
        /// </summary>
        Type AppServiceInterfaceType { get; }

        /// <summary>
        /// Starts the self initialization.
        /// </summary>
        void InitializeSelf();

        /// <summary>
        /// Resets this service and all sub services.
        /// </summary>
        void Reset();

        /// <summary>
        /// Enables this service.
        /// </summary>
        void Enable();

        /// <summary>
        /// Updates this service.
        /// </summary>
        void Update();

        /// <summary>
        /// Updates this service one frame after calls to Update.
        /// </summary>
        void LateUpdate();

        /// <summary>
        /// Disables this service.
        /// </summary>
        void Disable();

        /// <summary>
        /// Destroys this service.
        /// </summary>
        void Destroy();

        /// <summary>
        /// Handles self-initialization events.
        /// </summary>
        event EventHandler<bool> SelfInitializationResultEvent;

        /// <summary>
        /// Handles initialization completed events.
        /// </summary>
        event EventHandler<bool> InitializationCompletedResultEvent;

        /// <summary>
        /// Runs an action on main thread.
        /// </summary>
        /// <param name="action">Action to run.</param>
        void RunOnMainThread(Action action);

        /// <summary>
        /// These mirror Unity's MonoBehaviour callbacks of the same names, so a service that is not
        /// a component can still react to quitting and to focus changes.
        /// </summary>
        void OnApplicationQuit();
        /// <summary>
        /// hasFocus is true when the application gains focus and false when it loses it.
        /// </summary>
        void OnApplicationFocus(bool hasFocus);
    }
}
