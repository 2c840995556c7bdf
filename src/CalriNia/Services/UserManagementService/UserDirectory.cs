/*
 * A property for the user directory path. It reuses UserAssetReference storage and serialization
 * and differs only by its interface. Its parameterless constructor serves reflection-based
 * loading.
 */
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.UserManagementService;

namespace CalriNia.Services.UserManagementService
{
    public class UserDirectory : UserAssetReference, IUserDirectoryUserAccountProperty
    {
        public UserDirectory(AssetReferencePropertyContainer propertyContainer) : base(propertyContainer)
        {
            _assetReferenceFullDisplayPath = propertyContainer.AssetReferenceFullDisplayPath;
        }

        public UserDirectory() { }
    }
}
