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
        CompareTool,
        Range,
        Object,
        NoSelection = None,
        Root = RootReplace,
        // The stack and compare tools' point-and-commit picks: a pick button's air tap replaces the selection with the one part
        // their mediators take (Single); the tool's panel opening and a pick's end set no selection.
        Wide = Replace,
        HierachyTreeSelectionPointAndCommit = Replace,
        SelectPointAndCommit = None,
        PointAndCommit = None,
    }
}
