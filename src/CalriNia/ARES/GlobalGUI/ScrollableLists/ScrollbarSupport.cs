namespace CalriNia.ARES.GlobalGUI.ScrollableLists
{
    /// <summary>
    /// Which scrollbars a scrollable list offers.
    /// </summary>
    public enum ScrollbarSupport
    {
        None,
        Vertical,
        Horizontal,
        Both
    }
}
