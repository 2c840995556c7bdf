namespace CalriNia.ARES.GlobalGUI.ScrollableLists
{
    /// <summary>
    /// Direction in which a scrollable list and its scrollbar scroll.
    /// </summary>
    public enum ScrollableListOrientation
    {
        Vertical,
        Horizontal
    }
}
