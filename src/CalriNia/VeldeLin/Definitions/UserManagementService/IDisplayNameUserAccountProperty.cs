namespace CalriNia.VeldeLin.Definitions.UserManagementService
{
    /// <summary>
    /// User account property: the display name of the user.
    /// </summary>
    public interface IDisplayNameUserAccountProperty : ICalriNiaUserAccountProperty<string>
    {
    }
}
