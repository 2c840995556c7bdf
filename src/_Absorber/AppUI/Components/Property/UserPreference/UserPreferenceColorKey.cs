/*
 * Keys for colour user preferences for points, lines and polygons.
 */
namespace _Absorber.AppUI.Components.Property.UserPreference
{
    public enum UserPreferenceColorKey
    {
        PointColor,
        LineColor,
        PolygonColor
    }
}
