/*
 * Sets up controller sharing once the service registry reports every service ready. It fetches the
 * multi-user service and packs three values into one argument object: the active XR device model,
 * the inspector device configuration and the send rate. It then passes that object to the
 * controller-sharing sub-service.
 */
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.Services.MultiUser;
using UnityEngine;

namespace CalriNia.ARES.Systems.MultiUser
{
    public class ControllerSharingMediator : BaseCalnoDexMediator
    {
        [SerializeField]
        private ControllerSharingDeviceConfiguration _deviceConfiguration;

        [SerializeField]
        private float _controllerUpdateSendRate = 0.2f;

        private MultiUserService _multiUserService;

        /// <summary>
        /// Reads through _multiUserService on each access, so it only works after PrepareServices
        /// has assigned that field.
        /// </summary>
        private ControllerSharingSubService _controllerSharingSubService => _multiUserService.ControllerSharing;

        protected override void OnAllServicesInitialized(CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            base.OnAllServicesInitialized(eventArgs);
            PrepareServices();
        }

        private void PrepareServices()
        {
            _multiUserService = (MultiUserService)CalnoDex.GetService<VeldeLin.Core.Services.ICalriNiaMultiUserService>();

            ControllerSharingArgs args = new ControllerSharingArgs(_ActiveXRPlatform.ActiveXRDevice.XRDeviceModel, _deviceConfiguration,
                _controllerUpdateSendRate);

            _controllerSharingSubService.Initialize(args);
        }
    }
}
