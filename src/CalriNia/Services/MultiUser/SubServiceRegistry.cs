using CalriNia.Services.MultiUser.FileSharing;
using CalriNia.Services.MultiUser.SubServices;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

namespace CalriNia.Services.MultiUser
{
    /// <summary>
    /// Holds the sub services of a multi user service, both the mode based ones (local and cloud)
    /// and the ones shared between the modes.
    /// </summary>
    public class SubServiceRegistry
    {
        /// <summary>
        /// The shared sub services stay null until Initialize runs; the constructor does not create
        /// them.
        /// </summary>
        public TransformSyncSubService TransformSync;
        public RemoteFunctionSubService RemoteFunctions;
        public HierarchySyncSubService HierarchySync;
        public ControllerSharingSubService ControllerSharing;

        /// <summary>
        /// contains all local only services
        /// </summary>
        public readonly LocalSubServices LocalSubServices;

        /// <summary>
        /// contains all cloud only services
        /// </summary>
        public readonly CloudSubServices CloudSubServices;

        /// <summary>
        /// the main multi user service this registry belongs to
        /// </summary>
        public readonly MultiUserService Service;

        /// <summary>
        /// the set of sub services depending on the current mode
        /// </summary>
        public ModeBasedSubServices SubServices => Service.Mode switch
                                                   {
                                                       MultiUserMode.Local => LocalSubServices,
                                                       MultiUserMode.Cloud => CloudSubServices,
                                                       _                   => null,
                                                   };

        /// <summary>
        /// The user sync sub service currently active depending on the mode
        /// </summary>
        public LocalUserSyncSubService UserSync => SubServices.UserSync;
        /// <summary>
        /// The file sharing sub service currently active depending on the mode
        /// </summary>
        public BaseFileSharingSubService FileSharing => SubServices.FileSharing;
        /// <summary>
        /// The local reference registry sync service to use
        /// </summary>
        public LocalReferenceRegistrySyncSubService ReferenceRegistrySync => SubServices.ReferenceRegistrySync;

        /// <summary>
        /// Only the local and cloud sets are built here, each given this registry; the shared sub
        /// services wait for Initialize.
        /// </summary>
        public SubServiceRegistry(MultiUserService service)
        {
            Service = service;
            LocalSubServices = new LocalSubServices(this);
            CloudSubServices = new CloudSubServices(this);
        }

        /// <summary>
        /// stops all sub systems
        /// </summary>
        public void Stop()
        {
            LocalSubServices?.Stop();
            CloudSubServices?.Stop();
        }

        /// <summary>
        /// starts all sub systems
        /// </summary>
        public void Initialize()
        {
            // Shared sub services are created first, so they already exist when the local and
            // cloud sets initialize.
            CreateSharedSubServices();
            // Both sets are initialized whatever the current mode; SubServices only chooses which
            // one is exposed.
            LocalSubServices.Initialize();
            CloudSubServices.Initialize();
        }

        /// <summary>
        /// Every call replaces all four shared sub services with new instances, so a second
        /// Initialize drops the earlier ones.
        /// </summary>
        private void CreateSharedSubServices()
        {
            TransformSync = new TransformSyncSubService(Service);
            RemoteFunctions = new RemoteFunctionSubService(Service);
            HierarchySync = new HierarchySyncSubService(Service);
            ControllerSharing = new ControllerSharingSubService(Service);
        }
    }
}
