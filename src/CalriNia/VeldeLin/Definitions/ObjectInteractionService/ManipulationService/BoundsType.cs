/*
 * Bounds type options numbered 0 to 5; ScaleByDistance is the default value.
 */
namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService
{
    public enum BoundsType
    {
        ScaleByDistance,
        ScaleByObjects,
        Dynamic,
        Static,
        AxisAligned,
        ColliderBounds,
    }
}
