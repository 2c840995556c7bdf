/*
 * Preview shapes; Cube is an alias of Box, which is 1.
 */
namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService
{
    public enum SelectionPreviewPrimitive
    {
        None,
        Box,
        Sphere,
        Cyclopse,
        End,
        Cube = Box,
    }
}
