/*
 * Direction a split panel runs: vertical, horizontal, or along or against the line direction.
 */
namespace _Absorber.AppUI.Components.Layout.ResizablePanel.SplitPanel
{
    public enum SplitPanelDirection
    {
        TopToBottom, BottomToTop,
        LeftToRight, RightToLeft,
        LineDirection, ReverseLineDirection
    }
}
