/*
 * A concrete account that passes credentials and signature to its base. This matches the
 * two-argument constructor UserAccountSerializer invokes through Activator.
 */
using CalriNia.VeldeLin.Definitions.UserManagementService;

namespace CalriNia.Services.UserManagementService
{
    public class CalriNiaUserAccount : BaseUserAccount
    {
        public CalriNiaUserAccount(ICalriNiaUserCredentials credentials, string signature) : base(credentials, signature)
        {
        }
    }
}
