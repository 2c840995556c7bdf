/*
 * A property for the account icon path. It reuses UserAssetReference storage and FullDisplayPath
 * serialization and differs only by its interface. Its parameterless constructor serves
 * reflection-based loading.
 */
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.UserManagementService;

namespace CalriNia.Services.UserManagementService
{
    public class UserAccountIconReference : UserAssetReference, IAccountIconReferenceUserAccountProperty
    {
        public UserAccountIconReference(AssetReferencePropertyContainer propertyContainer) : base(propertyContainer)
        {
            _assetReferenceFullDisplayPath = propertyContainer.AssetReferenceFullDisplayPath;
        }

        public UserAccountIconReference() { }
    }
}
