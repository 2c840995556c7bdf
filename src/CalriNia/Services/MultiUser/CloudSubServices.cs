/*
 * Supplies the sub-services for a cloud session. The base class is bound to MultiUserMode.Cloud,
 * and CreateModeDependentSubServices fills the session handler, user sync, file sharing and
 * reference-registry sync slots with cloud implementations that all share the same Service.
 */
namespace CalriNia.Services.MultiUser
{
    using Photon.Core;

    /// <summary>
    /// Class containing all sub services for an active <see cref="MultiUserMode.Cloud"/> session
    /// </summary>
    public class CloudSubServices : ModeBasedSubServices
    {
        public override string Name => "Cloud Sub-Service Registry";

        public CloudSubServices(SubServiceRegistry subServices) : base(subServices, MultiUserMode.Cloud) { }

        protected override void CreateModeDependentSubServices()
        {
            SessionHandler = new CloudSessionHandler(Service);
            UserSync = new CloudUserSyncSubService(Service);
            FileSharing = new CloudFileSharingSubService(Service);
            ReferenceRegistrySync = new CloudReferenceRegistrySyncSubService(Service);
        }
    }
}
