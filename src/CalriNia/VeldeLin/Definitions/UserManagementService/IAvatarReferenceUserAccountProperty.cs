namespace CalriNia.VeldeLin.Definitions.UserManagementService
{
    /// <summary>
    /// User account property: the full display path of the user's avatar.
    /// </summary>
    public interface IAvatarReferenceUserAccountProperty : IAssetReferenceUserAccountProperty
    {
    }
}
