/*
 * Keys for float user preferences for feature display and camera settings.
 */
namespace _Absorber.AppUI.Components.Property.UserPreference
{
    public enum UserPreferenceFloatKey
    {
        PointLabelScale,
        LineWidth,
        PolygonHeight,

        CameraTilt,
        CameraHorizontalFOV,
    }
}
