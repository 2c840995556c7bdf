/*
 * Carries the display path that UserAssetReference and its subclasses copy when constructed.
 */
using CalriNia.VeldeLin.Definitions.UserManagementService;

namespace CalriNia.Services.UserManagementService
{
    public class AssetReferencePropertyContainer : BaseUserAccountPropertyContainer
    {
        public string AssetReferenceFullDisplayPath;
    }
}
