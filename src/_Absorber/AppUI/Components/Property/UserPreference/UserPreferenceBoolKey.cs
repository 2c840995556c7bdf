/*
 * Keys for boolean user preferences that show names or symbols.
 */
namespace _Absorber.AppUI.Components.Property.UserPreference
{
    public enum UserPreferenceBoolKey
    {
        LineShowName,
        PolygonShowName,

        AssetShowSymbol,
        GroupShowSymbol
    }
}
