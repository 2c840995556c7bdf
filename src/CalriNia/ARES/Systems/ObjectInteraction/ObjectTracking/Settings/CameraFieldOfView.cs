/*
 * Field of view: Narrow (the default), Wide, or None as the last value.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Settings
{
    public enum CameraFieldOfView
    {
        Narrow,
        Wide,
        None
    }
}
