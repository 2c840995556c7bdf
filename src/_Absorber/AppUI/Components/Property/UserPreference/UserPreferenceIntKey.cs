/*
 * Keys for integer user preferences for lines, assets, groups and the camera, most of them named
 * as indices or ids.
 */
namespace _Absorber.AppUI.Components.Property.UserPreference
{
    public enum UserPreferenceIntKey
    {
        LineFlowAnimationIndex,

        AssetInventorySelectionId,
        AssetPalletIndex,
        AssetAffiliation,
        AssetTypeIndex,

        GroupPalletIndex,
        GroupAffiliationIndex,
        GroupTypeIndex,

        CameraAspectRatioIndex,
    }
}
