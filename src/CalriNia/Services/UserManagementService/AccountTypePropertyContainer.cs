/*
 * Carries the account type that a new AccountTypeProperty copies in.
 */
using CalriNia.VeldeLin.Definitions.UserManagementService;

namespace CalriNia.Services.UserManagementService
{
    public class AccountTypePropertyContainer : BaseUserAccountPropertyContainer
    {
        public AccountType UserAccountType;
    }
}
