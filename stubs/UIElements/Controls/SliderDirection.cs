// Stand-in for Unity's UnityEngine.UIElements.SliderDirection (UI Toolkit): orientation of a slider.
namespace UnityEngine.UIElements
{
    public enum SliderDirection
    {
        Horizontal = 0,
        Vertical = 1
    }
}
