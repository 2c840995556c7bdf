/*
 * Supplies a concrete IUserAccountPropertyContainer with no members of its own, usable for the
 * container constructor of BaseCalriNiaUserAccountProperty.
 */
using CalriNia.VeldeLin.Definitions.UserManagementService;

namespace CalriNia.Services.UserManagementService
{
    /// <summary>
    /// Basic UserAccountPropertyContainer. Exemplary implementation
    /// </summary>
    public class BaseUserAccountPropertyContainer : IUserAccountPropertyContainer
    {
        public BaseUserAccountPropertyContainer() : base() {}
    }
}
