// Stand-in for Unity's UnityEngine.UIElements.PanelScaleMode (UI Toolkit): how a panel scales with the screen.
namespace UnityEngine.UIElements
{
    public enum PanelScaleMode
    {
        ConstantPixelSize = 0,
        ConstantPhysicalSize = 1,
        ScaleWithScreenSize = 2
    }
}
