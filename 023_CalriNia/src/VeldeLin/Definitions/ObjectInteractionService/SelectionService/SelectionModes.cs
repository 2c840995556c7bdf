namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService
{
    /// <summary>
    /// Intersect is 0, so an unset mode means Intersect, not None.
    /// </summary>
    public enum SelectionModes
    {
        Intersect,
        Replace,
        Remove,
        Add,
        RootReplace,
        None,
        Invert,
        Unknown,
        Smart,
        Wide,
        PointAndCommit,
        SelectPointAndCommit,
        HierachyTreeSelectionPointAndCommit,
        CompareTool,
        NoSelection = None,
        Root = RootReplace,
    }
}
