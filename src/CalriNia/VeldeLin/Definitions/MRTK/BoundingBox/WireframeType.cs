/*
 * Wireframe shapes: Cubic is 0 and Cylindrical is 1.
 */
namespace CalriNia.VeldeLin.Definitions.MRTK.BoundingBox
{
    public enum WireframeType
    {
        Cubic,
        Cylindrical
    }
}
