/*
 * Eight resize hitbox positions: four corners, top and bottom centers, and left and right sides.
 */
namespace _Absorber.AppUI.Components.Layout.ResizablePanel
{
    public enum ResizablePanelHitboxDirection
    {
        TopLeft,
        TopCenter, TopRight, 
        Left,  Right,
        BottomLeft, BottomCenter, BottomRight,
    }
}
