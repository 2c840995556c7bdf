namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService
{
    /// <summary>
    /// The point about which rotation and scaling of the objects should revolve around. This only applies if there are multiple objects.
    /// </summary>
    public enum ReferencePosition
    {
        /// <summary>
        /// Rotation and scaling all revolve around the bounding box center of all the current selection.
        /// </summary>
        Center,
        /// <summary>
        /// Rotation and scaling all revolve around the preselected object.
        /// </summary>
        Pivot,
        World,
        SelectedObjectCenter = Center,
    }
}
