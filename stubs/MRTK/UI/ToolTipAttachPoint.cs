// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.ToolTipAttachPoint: where a tooltip connector attaches.
namespace Microsoft.MixedReality.Toolkit.UI
{
    public enum ToolTipAttachPoint
    {
        Closest,
        ClosestMiddle,
        ClosestCorner,
        Center,
        TopMiddle,
        BottomMiddle,
        RightMiddle,
        LeftMiddle,
        TopRightCorner,
        TopLeftCorner,
        BottomRightCorner,
        BottomLeftCorner,
    }
}
