/*
 * Parent service that, while being constructed, rebuilds its own service configuration from its
 * profile and registers the enabled bar code and image tracking sub-services with CalnoDex. A
 * sub-service is registered only when its flag is set and both its configuration and
 * implementation type are present. Initializing this service itself only runs the base step and
 * reports completion, since registration has already happened in the constructor.
 */
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using System;

namespace CalriNia.Services.SpatialAwarenessService
{
    public class CalriNiaSpatialAwarenessService : BaseVeldeLinService, ICalriNiaSpatialAwarenessService
    {
        private CalriNiaSpatialAwarenessServiceConfiguration _spatialAwarenessServiceConfiguration;

        public CalriNiaSpatialAwarenessService(CalriNiaSpatialAwarenessServiceConfiguration configurationProfile, Type appServiceInterfaceType) :
            base(configurationProfile, appServiceInterfaceType)
        {
            // Create new service configuration
            VeldeLinServiceConfiguration serviceConfiguration = new VeldeLinServiceConfiguration(configurationProfile.SpatialAwarenessServiceImplementation,
                configurationProfile.AppServiceConfiguration.AppServiceName, 
                configurationProfile.AppServiceConfiguration.InitializationPriority,
                configurationProfile,
                configurationProfile.StartMainThreadDispatcherDuringInitialization, 
                configurationProfile.StopMainThreadDispatcherAfterInitialization);

            // Writes the new configuration back into the profile so that the profile and
            // ServiceConfiguration refer to the same object.
            configurationProfile.AppServiceConfiguration = serviceConfiguration;
            ServiceConfiguration = serviceConfiguration;
            _spatialAwarenessServiceConfiguration = configurationProfile;

            // Must follow the assignment above, because RegisterSubServices reads the stored
            // profile.
            RegisterSubServices();
        }

        public override void InitializeSelf()
        {
            base.InitializeSelf();
            OnInitializationCompletedSuccessfully();
        }

        #region Private Methods
        /// <summary>
        /// The bar code service is registered before the image tracking service; neither depends on
        /// the other here.
        /// </summary>
        private void RegisterSubServices()
        {
            // Bar Code Service
            if (_spatialAwarenessServiceConfiguration.IsBarCodeServiceEnabled)
            {
                // The two entries match the (configuration, interface type) parameters of the
                // shown sub-service constructors.
                object[] _barCodeServiceArgs = { _spatialAwarenessServiceConfiguration.CalriNiaBarCodeServiceConfiguration, typeof(ICalriNiaBarCodeService) };
                // Registration counts as failed when the call returns false or when no service can
                // then be retrieved under the interface; either case only logs an error, and
                // construction continues.
                if (!CalnoDex.RegisterServiceExternally<ICalriNiaBarCodeService>(_spatialAwarenessServiceConfiguration.CalriNiaBarCodeServiceConfiguration.BarCodeServiceImplementation, _barCodeServiceArgs))
                    UnityEngine.Debug.LogError($"Failed to register the Bar Code Service!");
                else if (CalnoDex.GetService<ICalriNiaBarCodeService>() == null)
                    UnityEngine.Debug.LogError($"Failed to register the Bar Code Service!");
            }

            // Image Tracking Service
            if (_spatialAwarenessServiceConfiguration.IsImageTrackingServiceEnabled)
            {
                object[] _imageTrackingArgs = { _spatialAwarenessServiceConfiguration.ImageTrackingServiceConfiguration, typeof(ICalriNiaImageTrackingService) };
                if (!CalnoDex.RegisterServiceExternally<ICalriNiaImageTrackingService>(_spatialAwarenessServiceConfiguration.ImageTrackingServiceConfiguration.ImageTrackingServiceImplementation, _imageTrackingArgs))
                    UnityEngine.Debug.LogError($"Failed to register the Real-World Reference Service!");
                else if (CalnoDex.GetService<ICalriNiaImageTrackingService>() == null)
                    UnityEngine.Debug.LogError($"Failed to register the Real-World Reference Service!");
            }
        }
        #endregion
    }
}
