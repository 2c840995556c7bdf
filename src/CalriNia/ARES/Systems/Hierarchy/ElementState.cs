namespace CalriNia.ARES.Systems.Hierarchy
{
    /// <summary>
    /// Display state of a hierarchy list element.
    /// </summary>
    public enum ElementState
    {
        None,
        Normal,
        Inactive,
        Selected,
        AncestorSelected
    }
}
