namespace CalriNia.ARES.Systems.Hierarchy
{
    /// <summary>
    /// How a click on a hierarchy element changes the selection.
    /// </summary>
    public enum SelectionModeType
    {
        New,
        Add,
        Subtract,
        Invert
    }
}
