/*
 * Empty abstract base for the constraint data that ManipulationArgs carries.
 */
namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService
{
    public abstract class ConstraintArgs
    {
    }
}
