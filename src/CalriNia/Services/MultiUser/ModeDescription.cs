/*
 * Pairs a mode with its sub-service set: Local gets the service's local sub-services, and every
 * other mode, Uninitialized included, gets the cloud ones.
 */
namespace CalriNia.Services.MultiUser
{
    public class ModeDescription
    {
        public MultiUserMode      Mode;
        public ModeBasedSubServices SubServices;

        public static ModeDescription Create(MultiUserMode mode, MultiUserService service)
        {
            ModeBasedSubServices subServices = service.CloudSubServices;
            if (mode == MultiUserMode.Local)
            {
                subServices = service.LocalSubServices;
            }
            return new ModeDescription { Mode = mode, SubServices = subServices };
        }
    }
}
