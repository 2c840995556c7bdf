namespace CalriNia.ARES.Systems.Hierarchy
{
    /// <summary>
    /// A header tab by index, and whether it is to be selected or deselected.
    /// </summary>
    public struct TabHeaderIndexStatePair
    {
        public int Index;
        public bool IsSelected;
    }
}
