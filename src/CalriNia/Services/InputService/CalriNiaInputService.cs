using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.InputService;
using UnityEngine;

namespace CalriNia.Services.InputService
{
    /// <summary>
    /// This Input Service manages calrinia's own input processing that is based on the MRTK.
    /// </summary>
    public class CalriNiaInputService : BaseVeldeLinService, ICalriNiaInputService
    {
        /// <summary>
        /// The configuration profile.
        /// </summary>
        private readonly CalriNiaInputServiceConfiguration _configurationProfile;
        /// <summary>
        /// Public retrievable reference to the Input Handler Provider service.
        /// </summary>
        private static ICalriNiaInputHandlerProvider _inputHandlerProvider;
        /// <inheritdoc />
        public CalriNiaInputService(BaseCalnoDexServiceConfiguration configurationProfile, Type appServiceInterfaceType) : base(configurationProfile, appServiceInterfaceType)
        {
            // The cast throws if the profile is not an CalriNiaInputServiceConfiguration. The
            // provider is registered here in the constructor, so it exists before Initialize runs.
            _configurationProfile = (CalriNiaInputServiceConfiguration)configurationProfile;
            RegisterSubServices();
        }

        /// <summary>
        /// The cache is static, so every instance of this service shares one provider. A null
        /// lookup result is not stored, so the next access tries the lookup again.
        /// </summary>
        public ICalriNiaInputHandlerProvider InputHandlerProvider => _inputHandlerProvider ??= CalnoDex.GetService<ICalriNiaInputHandlerProvider>();

        /// <summary>
        /// Keyed by the sub service's interface type, so registering again under the same interface
        /// replaces the entry.
        /// </summary>
        protected readonly Dictionary<Type, IVeldeLinService> _subServices = new Dictionary<Type, IVeldeLinService>();

        /// <inheritdoc />
        public void ActivateSubService<T>(Type serviceType) where T : IVeldeLinService
        {
            // Keep empty, currently no sub service is activated / deactivated
        }

        /// <inheritdoc />
        public void DeactivateSubService<T>() where T : IVeldeLinService
        {
            // Keep empty, currently no sub service is activated / deactivated
        }

        /// <inheritdoc />
        protected override void Initialize()
        {
            DeactivateInactiveServices();
        }

        /// <inheritdoc />
        public override void InitializeSelf()
        {
            base.InitializeSelf();
            OnInitializationCompletedSuccessfully();
        }

        #region internal methods

        /// <summary>
        /// Registers the sub services
        /// </summary>
        private void RegisterSubServices()
        {
            // The order must match the provider constructor: configuration first, then the
            // interface type.
            object[] constructorParams = {_configurationProfile.InputHandlerProviderConfiguration, typeof(ICalriNiaInputHandlerProvider)};
            // Initialize Input Handler Provider
            if (!CalnoDex.RegisterServiceExternally<ICalriNiaInputHandlerProvider>(_configurationProfile.InputHandlerProviderConfiguration.InputHandlerProviderImplementation, constructorParams) || InputHandlerProvider == null)
            {
                // On failure nothing is added to _subServices. The || skips the provider lookup
                // when registration itself returned false.
                Debug.LogError("Failed to register the Input Handler Provider!");
                return;
            }
            _inputHandlerProvider = CalnoDex.GetService<ICalriNiaInputHandlerProvider>();

            // The cast throws if the configured implementation does not also implement
            // IVeldeLinService.
            _subServices[typeof(ICalriNiaInputHandlerProvider)] = (IVeldeLinService)InputHandlerProvider;
        }
        private void DeactivateInactiveServices()
        {
            if (!_configurationProfile.ActivateInputHandlerProviderOnServiceInitialization)
            {
                DeactivateSubService<ICalriNiaInputHandlerProvider>();
            }
        }
        #endregion
    }
}
