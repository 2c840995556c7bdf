/*
 * Carries the name that a new DisplayName property copies in.
 */
using CalriNia.VeldeLin.Definitions.UserManagementService;

namespace CalriNia.Services.UserManagementService
{
    public class DisplayNamePropertyContainer : BaseUserAccountPropertyContainer
    {
        public string DisplayName;
    }
}
