/*
 * Snap all models or only selected parts; SnapAll is the default.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Settings
{
    public enum ModelSnappingMode
    {
        SnapAll,
        SnapSelectedParts
    }
}
