namespace CalriNia.VeldeLin.Definitions.UserManagementService
{
    /// <summary>
    /// Holds the values a user account property is created from.
    /// </summary>
    public interface IUserAccountPropertyContainer
    {
    }
}
