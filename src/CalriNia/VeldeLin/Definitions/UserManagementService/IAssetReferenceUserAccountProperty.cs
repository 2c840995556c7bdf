namespace CalriNia.VeldeLin.Definitions.UserManagementService
{
    /// <summary>
    /// User account property: the full display path of an asset of the user.
    /// </summary>
    public interface IAssetReferenceUserAccountProperty : ICalriNiaUserAccountProperty<string>
    {
    }
}
