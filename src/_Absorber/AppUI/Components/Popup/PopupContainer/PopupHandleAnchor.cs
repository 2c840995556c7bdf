/*
 * Nine anchor points in a 3x3 grid, from top-left to bottom-right, for a popup handle.
 */
namespace _Absorber.AppUI.Components.Popup.PopupContainer
{
    public enum PopupHandleAnchor
    {
        TopLeft, TopCenter, TopRight,
        CenterLeft, Center, CenterRight,
        BottomLeft, BottomCenter, BottomRight
    }
}
