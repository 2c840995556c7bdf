namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService
{
    /// <summary>
    /// Snapping mode determines whether an object snaps to the grid, another object, or to spatial features
    /// </summary>
    public enum SnappingMode
    {
        /// <summary>
        /// Snaps to other objects
        /// </summary>
        Object,
        /// <summary>
        /// Snaps to grid
        /// </summary>
        Grid,
        /// <summary>
        /// Snaps automatically to spatial features, such as walls and floors.
        /// Draws green markers to provide positional guidance in space.
        /// Snapping is temporarily disabled while an object is being manipulated.
        /// </summary>
        Spatial
    }
}
