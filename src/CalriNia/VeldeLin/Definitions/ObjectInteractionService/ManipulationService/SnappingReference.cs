namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService
{
    /// <summary>
    /// Determines what part of the selected object is snapped to the grid/another object.
    /// </summary>
    public enum SnappingReference
    {
        /// <summary>
        /// Uses an objects vertices of its bounding box for snapping, and finds the closest match.
        /// </summary>
        Vertex
    }
}
