namespace _Absorber.Core.Popup.Abstract
{
    /// <summary>
    /// Where a popup opens on screen. Default leaves it to the view.
    /// </summary>
    public enum PopupPosition
    {
        Default,
        Center,
        Middle,
        Top,
        Mouse,
        Fixed,
        RightCentered,
        RightTopCorner
    }
}
