/*
 * Registry for the Local multi-user mode. It fills the mode-dependent slots with the local session
 * handler, user sync, file sharing and reference-registry sync implementations.
 */
using CalriNia.VeldeLin.Core.Application;
using CalriNia.Services.MultiUser.FileSharing;
using CalriNia.Services.MultiUser.SubServices;
using CalriNia.Services.MultiUser.SubServices.SessionHandler;

namespace CalriNia.Services.MultiUser
{
    public class LocalSubServices : ModeBasedSubServices
    {
        public LocalSubServices(SubServiceRegistry subServices) : base(subServices, MultiUserMode.Local) { }

        public override string Name { get; } = "Local Sub-Service Registry";

        /// <summary>
        /// Called from Initialize before registration, so these fields are assigned by the time
        /// AddSubServices adds them.
        /// </summary>
        protected override void CreateModeDependentSubServices()
        {
            SessionHandler = new LocalSessionHandler(Service);
            UserSync = new LocalUserSyncSubService(Service);
            FileSharing = new LocalFileSharingSubService(Service);
            ReferenceRegistrySync = new LocalReferenceRegistrySyncSubService(Service);
        }
    }
}
