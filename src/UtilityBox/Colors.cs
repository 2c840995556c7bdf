namespace UtilityBox
{
    /// <summary>
    /// Rich-text color names; the member name is written into the color tag.
    /// </summary>
    public enum Colors
    {
        orange,
        yellow
    }
}
