/*
 * Plain data holder that pairs a user name with a key phrase for credential properties.
 */
using CalriNia.VeldeLin.Definitions.UserManagementService;

namespace CalriNia.Services.UserManagementService
{
    public class CalriNiaCredentialsPropertyContainer : BaseUserAccountPropertyContainer
    {
        public string UserName;
        public string KeyPhrase;
    }
}
