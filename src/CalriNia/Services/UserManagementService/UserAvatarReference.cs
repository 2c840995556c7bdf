/*
 * A property for the avatar path. It reuses UserAssetReference storage and FullDisplayPath
 * serialization and differs only by its interface. Its parameterless constructor serves
 * reflection-based loading.
 */
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.UserManagementService;

namespace CalriNia.Services.UserManagementService
{
    public class UserAvatarReference : UserAssetReference, IAvatarReferenceUserAccountProperty
    {
        public UserAvatarReference(AssetReferencePropertyContainer propertyContainer) : base(propertyContainer)
        {
            _assetReferenceFullDisplayPath = propertyContainer.AssetReferenceFullDisplayPath;
        }

        public UserAvatarReference() { }
    }
}
