/*
 * Handle kinds; None is 0 and is therefore the default value.
 */
namespace CalriNia.VeldeLin.Definitions.MRTK.BoundingBox
{
    public enum HandleType
    {
        None,
        Rotation,
        Scale
    }
}
