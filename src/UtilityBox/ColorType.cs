namespace UtilityBox
{
    /// <summary>
    /// Named colors (see GetColor for their values).
    /// </summary>
    public enum ColorType
    {
        Red,
        Green,
        Blue,
        Gray,
        Yellow,
        Cyan,
        Magenta,
        Black,
        White,
        Orange,
        Brown,
        Violet,
        Purple,
        SkyBlue
    }
}
