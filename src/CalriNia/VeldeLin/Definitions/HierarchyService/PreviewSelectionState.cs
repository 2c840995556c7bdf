namespace CalriNia.VeldeLin.Definitions.HierarchyService
{
    /// <summary>
    ///     Determines the selection state of a given preview
    ///     if selected, multiple selection preview may call select
    ///     without the danger of the link getting deselected on the next
    ///     GenerateSelection preview call
    /// </summary>
    public enum PreviewSelectionState
    {
        /// <summary>
        ///     the preview has never been selected yet,
        /// </summary>
        None,

        /// <summary>
        ///     the preview is currently selected
        /// </summary>
        PreviewSelected,

        /// <summary>
        ///     the preview is currently not selected
        /// </summary>
        PreviewUnselected
    }
}
