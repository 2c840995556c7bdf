namespace CalriNia.ARES.Systems.Hierarchy
{
    /// <summary>
    /// Which elements the hierarchy list shows.
    /// </summary>
    public enum HierarchyFilterModeType
    {
        Off,
        Pinned,
        Locked,
        Selected,
        Visible,
        Hidden,
        XRayed,
        CollisionDetected,
        Flexible,
        Tracked
    }
}
