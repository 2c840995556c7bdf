using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    /// <summary>
    /// Contains Constraint Settings regarding snapping.
    /// </summary>
    public class SnappingConstraintArgs : ConstraintArgs
    {
        /// <summary>
        /// Mode of snapping.
        /// </summary>
        public SnappingMode SnappingMode;
        
        /// <summary>
        /// The reference via which snapping points are calculated.
        /// </summary>
        public SnappingReference SnappingReference;

        /// <summary>
        /// Creates a SnappingConstraintArgs with the given parameters.
        /// </summary>
        /// <param name="snappingMode"> The Mode of snapping.</param>
        /// <param name="snappingReference"> The reference for the distance.</param>
        public SnappingConstraintArgs(SnappingMode snappingMode, SnappingReference snappingReference)
        {
            // Stored as given without checks. Any enum value is accepted, including ones outside
            // the defined members.
            SnappingMode = snappingMode;
            SnappingReference = snappingReference;
        }
    }
}
