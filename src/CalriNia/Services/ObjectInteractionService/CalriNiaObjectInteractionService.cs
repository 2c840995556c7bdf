using System;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using UnityEngine;

namespace CalriNia.Services.ObjectInteractionService
{
    /// <summary>
    /// Implementation of the <see cref="IVeldeLinService" /> interface. <para/>
    /// Represents the Object Interaction Service of VeldeLin. 
    /// Implements <see cref="ICalriNiaObjectInteractionService" /> and is derived from <see cref="BaseVeldeLinService" />.
    /// This is a VeldeLin service. It gets registered at the <see cref="CalnoDex" />.
    /// This service can be accessed from the CalnoDex via e.g. CalnoDex.GetService&lt;ICalriNiaObjectInteractionService&gt;().
    /// </summary>
    public class CalriNiaObjectInteractionService : BaseVeldeLinService, ICalriNiaObjectInteractionService
    {
        #region Constructors

        /// <inheritdoc cref="BaseVeldeLinService" />
        public CalriNiaObjectInteractionService()
        {
        }

        /// <inheritdoc cref="BaseVeldeLinService" />
        public CalriNiaObjectInteractionService(CalriNiaObjectInteractionServiceConfiguration interactionProfile,
            Type appServiceInterfaceType) : base(interactionProfile, appServiceInterfaceType)
        {
            // Must run before RegisterSubServices, which reads _interactionServiceConfig; that
            // field stays null until UpdateConfig sets it.
            UpdateConfig(interactionProfile);
            RegisterSubServices();
        }

        #endregion

        #region Methods

        #region Private Methods
        
        /// <summary>
        /// Updates the service configuration for this service based on the provided service configuration profile.
        /// </summary>
        /// <param name="interactionProfile"> Actual service configuration profile used by this service. </param>
        private void UpdateConfig(CalriNiaObjectInteractionServiceConfiguration interactionProfile)
        {
            // Rebuilds the app-service configuration from the profile's own values, taking the
            // implementation type from ObjectInteractionServiceImplementation.
            VeldeLinServiceConfiguration veldeLinObjCfg = new VeldeLinServiceConfiguration(
                interactionProfile.ObjectInteractionServiceImplementation,
                interactionProfile.AppServiceConfiguration.AppServiceName,
                interactionProfile.AppServiceConfiguration.InitializationPriority, interactionProfile,
                interactionProfile.StartMainThreadDispatcherDuringInitialization,
                interactionProfile.StopMainThreadDispatcherAfterInitialization, false);
            
            // Written back to the profile and to the base ServiceConfiguration so both report the
            // rebuilt settings.
            interactionProfile.AppServiceConfiguration = veldeLinObjCfg;
            ServiceConfiguration = veldeLinObjCfg;

            _interactionServiceConfig = interactionProfile;
        }

        /// <summary>
        /// Registers the Selection and Manipulation Services if configured. <para/>
        /// For the registration of the Selection and Manipulation Services see the method <see cref="RegisterSelectionService"/> and    
        /// method <see cref="RegisterManipulationService"/> respectively.<para/>
        /// If the Selection or Manipulation Service are not configured and enabled
        /// they won't be registered upon initialization of this service by the CalnoDex.
        /// </summary>
        private void RegisterSubServices()
        {
            // Each sub-service is checked and registered on its own, and selection always goes
            // first. A failed selection registration only logs, so it does not stop the
            // manipulation service.
            if (_interactionServiceConfig.IsSelectionServiceEnabled)
            {
                RegisterSelectionService();
            }

            if (_interactionServiceConfig.IsManipulationServiceEnabled)
            {
                RegisterManipulationService();
            }
        }        
        
        /// <summary>
        /// Registers the Selection Service if configured.
        /// </summary>
        private void RegisterSelectionService()
        {
            // Handed on with the implementation type: the sub-service configuration first, then
            // its interface type, in the same order as this service's (configuration, Type)
            // constructor.
            var serviceArguments = new object[]
            {
                _interactionServiceConfig.SelectionServiceConfiguration,
                typeof(ICalriNiaSelectionService)
            };

            // Counts as failed if registration returns false or the service cannot be looked up
            // afterwards. The lookup runs only when registration reported success, and a failure
            // is only logged, never thrown.
            if (!CalnoDex.RegisterServiceExternally<ICalriNiaSelectionService>(
                _interactionServiceConfig.SelectionServiceConfiguration
                                         .SelectionServiceImplementation, serviceArguments) ||
                CalnoDex.GetService<ICalriNiaSelectionService>(null, true) == null)
            {
                Debug.LogError("Failed to register the Selection Service!");
            }
        }


        /// <summary>
        /// Registers the Manipulation Service if configured.
        /// </summary>
        private void RegisterManipulationService()
        {
            var serviceArguments = new object[]
            {
                _interactionServiceConfig.ManipulationServiceConfiguration,
                typeof(ICalriNiaManipulationService)
            };

            // Same failure rule as the selection service.
            if (!CalnoDex.RegisterServiceExternally<ICalriNiaManipulationService>(
                _interactionServiceConfig.ManipulationServiceConfiguration.ManipulationServiceImplementation,
                serviceArguments) || CalnoDex.GetService<ICalriNiaManipulationService>(null, true) == null)
            {
                Debug.LogError("Failed to register the Manipulation Service!");
            }
        }

        #endregion
        
        #region Public Methods

        /// <summary>
        /// Initialization method of the Object Interaction Service, passes Configs to base, and RegisterSubServices().
        /// </summary>
        /// <param name="interactionServiceConfig"> Actual service configuration profile used by this service. </param>
        /// <param name="interactionServiceInterface">
        /// Interface to use when registering this service with <see cref="CalnoDex.RegisterServiceExternally{T}"/>.
        /// </param>
        public void Initialize(BaseCalriNiaObjectInteractionServiceConfiguration interactionServiceConfig,
            Type interactionServiceInterface)
        {
            base.InitializeProfile(interactionServiceConfig, interactionServiceInterface);

            // The profile must be an CalriNiaObjectInteractionServiceConfiguration. Any other
            // subtype gives null here, and UpdateConfig then throws NullReferenceException.
            CalriNiaObjectInteractionServiceConfiguration interactionConfig = interactionServiceConfig as CalriNiaObjectInteractionServiceConfiguration;
            
            // Same order as the constructor: the profile is stored before the sub-services read
            // it.
            UpdateConfig(interactionConfig);
            RegisterSubServices();
        }        

        #endregion

        #region Overridden Methods        
        
        /// <inheritdoc cref="OnInitializationCompletedSuccessfully"/>
        public override void InitializeSelf()
        {
            base.InitializeSelf();

            // Success is reported even when a sub-service failed to register, because those
            // failures are only logged.
            OnInitializationCompletedSuccessfully();
        }

        #endregion

        #endregion

        #region Fields
        
        /// <summary>
        /// The <see cref="CalriNiaObjectInteractionServiceConfiguration"/> representing the current configuration of the service.
        /// </summary>
        private CalriNiaObjectInteractionServiceConfiguration _interactionServiceConfig;

        #endregion
    }
}
