/*
 * Realign targets; Null is the enum member 0 and the default, not a null reference.
 */
namespace CalriNia.ARES.Systems.SpatialAwareness.ImageTracking
{
    public enum RealignTarget
    {
        Null,
        Object,
        AppOrigin
    }
}
