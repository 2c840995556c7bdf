namespace CalriNia.VeldeLin.Definitions.UserManagementService
{
    /// <summary>
    /// User account property: the full display path of the account icon.
    /// </summary>
    public interface IAccountIconReferenceUserAccountProperty : IAssetReferenceUserAccountProperty
    {
    }
}
