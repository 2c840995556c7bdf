/*
 * Options for using renderer bounds, collider bounds or both, numbered 0 to 3.
 */
namespace CalriNia.VeldeLin.Definitions.MRTK.BoundingBox
{
    public enum BoundsCalculationMethod
    {
        RendererOverCollider,
        ColliderOverRenderer,
        ColliderOnly,
        RendererOnly
    }
}
