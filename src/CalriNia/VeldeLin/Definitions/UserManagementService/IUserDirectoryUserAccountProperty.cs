namespace CalriNia.VeldeLin.Definitions.UserManagementService
{
    /// <summary>
    /// User account property: the full display path of the user's directory.
    /// </summary>
    public interface IUserDirectoryUserAccountProperty : IAssetReferenceUserAccountProperty
    {
    }
}
