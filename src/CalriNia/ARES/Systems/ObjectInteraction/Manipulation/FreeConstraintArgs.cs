using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    /// <summary>
    /// Constraint information for <see cref="FreeConstraint"/>.
    /// </summary>
    public class FreeConstraintArgs : ConstraintArgs
    {
    }
}
