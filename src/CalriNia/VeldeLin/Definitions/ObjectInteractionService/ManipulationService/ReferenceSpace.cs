/*
 * Spaces a manipulation can refer to, from Global (0) to Widget (4).
 */
namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService
{
    public enum ReferenceSpace
    {
        Global,
        Local,
        AppWorld,
        WorldAxisAligned,
        Widget,
    }
}
